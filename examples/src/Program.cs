/*
 * Runs one example chosen from the command line: the first argument picks a handler from the verb
 * table, and the remaining arguments are passed to it. A missing or unknown verb prints the usage
 * line and exits with 2. An ArgumentException from the handler, or any exception derived from it,
 * prints its message and also exits with 2. Any other exception is not caught here, and a normal
 * return exits with 0.
 */
using System;
using System.Collections.Generic;

namespace Examples
{
	/// <summary>
	/// One verb per example: Examples.exe VERB [ARGS...]
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// Verbs are matched exactly and case-sensitively, because the dictionary uses the default
		/// string comparer.
		/// </summary>
		private static readonly Dictionary<string, Action<string[]>> Verbs = new Dictionary<string, Action<string[]>>
		{
			{ "model", EntityDeveloperVs.Model },
			{ "solution", EntityDeveloperVs.Solution },
			{ "options", EntityDeveloperVs.Options },
			{ "rename", EntityDeveloperVs.Rename },
			{ "token", LinqDebuggerVisualizer.Token },
			{ "span", LinqDebuggerVisualizer.Span },
			{ "visualize", LinqDebuggerVisualizer.Visualize },
			{ "bytes", OracleWizards.Bytes },
			{ "cipher", OracleWizards.Cipher },
			{ "objects-wizard", OracleWizards.ObjectsWizard },
			{ "package-wizard", OracleWizards.PackageWizard },
			{ "factory", CommonEntity.Factory },
			{ "package", OracleVs.Package },
			{ "connection", OracleVs.Connection },
			{ "schema", OracleVs.Schema },
			{ "value-editor", OracleVs.ValueEditor },
			{ "name-dialog", OracleVs.NameDialog },
			{ "ctx", OracleEntity.Ctx },
			{ "reverse", OracleEntityDesign.Reverse },
			{ "migrate", OracleEntityMigrations.Migrate },
		};

		[STAThread]
		private static int Main(string[] args)
		{
			Action<string[]> verb;
			if (args.Length == 0 || !Verbs.TryGetValue(args[0], out verb))
			{
				Console.Error.WriteLine("usage: Examples.exe VERB [ARGS...]; verbs: " + string.Join(", ", Verbs.Keys));
				return 2;
			}
			// Drops the verb itself: for "cipher ecb encrypt KEY IV DATA", the handler gets the
			// five words after "cipher".
			string[] rest = new string[args.Length - 1];
			Array.Copy(args, 1, rest, 0, rest.Length);
			try
			{
				verb(rest);
			}
			catch (ArgumentException ex)
			{
				Console.Error.WriteLine(ex.Message);
				return 2;
			}
			return 0;
		}
	}
}
