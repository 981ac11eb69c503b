using System;
using System.Collections.Generic;

namespace Examples
{
	/// <summary>
	/// One verb per job: Examples.exe VERB [ARGS...]
	/// </summary>
	internal static class Program
	{
		private static readonly Dictionary<string, Action<string[]>> Verbs = new Dictionary<string, Action<string[]>>
		{
			{ "model", Part001.Model },
			{ "solution", Part001.Solution },
			{ "options", Part001.Options },
			{ "rename", Part001.Rename },
			{ "token", Part002.Token },
			{ "span", Part002.Span },
			{ "visualize", Part002.Visualize },
			{ "bytes", Part003.Bytes },
			{ "cipher", Part003.Cipher },
			{ "objects-wizard", Part003.ObjectsWizard },
			{ "package-wizard", Part003.PackageWizard },
			{ "factory", Part004.Factory },
			{ "package", Part008.Package },
			{ "connection", Part008.Connection },
			{ "schema", Part008.Schema },
			{ "value-editor", Part008.ValueEditor },
			{ "name-dialog", Part008.NameDialog },
			{ "ctx", Part005.Ctx },
			{ "reverse", Part006.Reverse },
			{ "migrate", Part007.Migrate },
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
