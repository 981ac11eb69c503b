/*
 * Reverse-engineers a database model the way EF Core scaffolding does. It parses the selection
 * options and builds a service collection that the provider's design-time services configure. It
 * then resolves IDatabaseModelFactory from that collection and asks it for the model. The output
 * lists each table's columns, foreign keys and indexes, then any requested schema or table that
 * matched nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Oracle.Entity.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Examples
{
	internal static class OracleEntityDesign
	{
		/// <summary>
		/// The EF tools' part: reverse [--schema S]... [--table T]... [--user U] [--server SCRIPT]
		/// configures the provider's design-time services, creates the database model factory through
		/// them and prints the model of the sample server (or one built from the script) for the
		/// selection.
		/// </summary>
		public static void Reverse(string[] arguments)
		{
			List<string> args = arguments.ToList();
			// The loop below accepts only --schema, --table and --user pairs, so no --server
			// option may remain in args after this call.
			string server = OracleWizards.CreateServer(args);
			List<string> schemas = new List<string>(), tables = new List<string>();
			string user = "HR";
			for (int i = 0; i < args.Count; i += 2)
			{
				// Options come in name-value pairs, and a name in last position or any other name
				// throws. For example, ["--table", "EMP", "--user", "SCOTT"] gives tables [EMP]
				// and user SCOTT; a repeated --user keeps its last value.
				if (i + 1 == args.Count || args[i] != "--schema" && args[i] != "--table" && args[i] != "--user")
					throw new ArgumentException("reverse takes --schema S, --table T, --user U and --server SCRIPT; not " + args[i]);
				if (args[i] == "--schema")
					schemas.Add(args[i + 1]);
				else if (args[i] == "--table")
					tables.Add(args[i + 1]);
				else
					user = args[i + 1];
			}

			ServiceCollection services = new ServiceCollection();
			// This supplies a logger factory to the services that need one. GetRequiredService
			// below throws if the design-time services register no IDatabaseModelFactory.
			services.AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
			new OracleDesignTimeServices().ConfigureDesignTimeServices(services);
			IDatabaseModelFactory factory = services.BuildServiceProvider().GetRequiredService<IDatabaseModelFactory>();
			TableSelectionSet selection = new TableSelectionSet(tables, schemas);
			DatabaseModel model = factory.Create("Data Source=" + server + ";User Id=" + user, selection);

			Console.WriteLine("database {0}", model.DatabaseName);
			foreach (TableModel table in model.Tables)
			{
				Console.WriteLine("table {0}.{1}", table.SchemaName, table.Name);
				foreach (ColumnModel column in table.Columns)
					Console.WriteLine("  column {0} {1} {2} max length {3} precision {4} scale {5} default {6} key position {7}", column.Name, column.DataType,
						column.IsNullable ? "NULL" : "NOT NULL", column.MaxLength, column.Precision, column.Scale, column.DefaultValue, column.PrimaryKeyOrdinal);
				// Column and PrincipalColumn come from the same pair, so the two printed column
				// lists line up position by position.
				foreach (ForeignKeyModel key in table.ForeignKeys)
					Console.WriteLine("  foreign key {0} ({1}) references {2}.{3} ({4}) on delete {5}", key.Name, string.Join(", ", key.Columns.Select(c => c.Column.Name)),
						key.PrincipalTable.SchemaName, key.PrincipalTable.Name, string.Join(", ", key.Columns.Select(c => c.PrincipalColumn.Name)), key.OnDelete);
				foreach (IndexModel index in table.Indexes)
					Console.WriteLine("  {0}index {1} ({2})", index.IsUnique ? "unique " : "", index.Name, string.Join(", ", index.IndexColumns.Select(c => c.Column.Name)));
			}
			// IsMatched is read after Create, which marks the selections it used.
			foreach (TableSelectionSet.Selection unmatched in selection.Schemas.Concat(selection.Tables).Where(s => !s.IsMatched))
				Console.WriteLine("not matched: {0}", unmatched.Text);
		}
	}
}
