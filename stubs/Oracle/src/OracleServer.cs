// Stand-in for an Oracle server: creates the SQLite file that a connection string names, with the
// dictionary tables of dictionary.sql, then runs the given scripts (a sample schema) on it.
using System.IO;
using Mono.Data.Sqlite;

namespace Devart.Data.Oracle
{
	public static class OracleServer
	{
		public static void Create(string file, params string[] scriptFiles)
		{
			File.Delete(file);
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
			{
				connection.Open();
				using (StreamReader dictionary = new StreamReader(typeof(OracleServer).Assembly.GetManifestResourceStream("dictionary.sql")))
					Run(connection, dictionary.ReadToEnd());
				foreach (string script in scriptFiles)
					Run(connection, File.ReadAllText(script));
			}
		}

		private static void Run(SqliteConnection connection, string script)
		{
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = script;
				command.ExecuteNonQuery();
			}
		}
	}
}
