// Stand-in for the provider's OracleConnection: the "server" is an SQLite file named by the
// connection string (Data Source=FILE;User Id=USER), whose dictionary tables answer the
// dictionary views. The same file is attached as "sys", and each session gets its own DUAL.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace Devart.Data.Oracle
{
	public enum OracleServerType
	{
		Oracle,
		OracleTimesTen
	}

	public class OracleConnection : DbConnection
	{
		private string connectionString = "";
		private SqliteConnection inner;

		static OracleConnection()
		{
			SqliteFunction.RegisterFunction(typeof(NvlFunction));
		}

		public OracleConnection()
		{
		}

		public OracleConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public override string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = value ?? ""; }
		}

		public string Server
		{
			get { return Setting("Data Source", "Server"); }
		}

		public string UserId
		{
			get { return Setting("User Id", "UID").ToUpperInvariant(); }
		}

		public OracleServerType ServerType
		{
			get { return OracleServerType.Oracle; }
		}

		public override string Database
		{
			get { return UserId; }
		}

		public override string DataSource
		{
			get { return Server; }
		}

		public override string ServerVersion
		{
			get { return "11.2.0.1.0"; }
		}

		public override ConnectionState State
		{
			get { return inner == null ? ConnectionState.Closed : ConnectionState.Open; }
		}

		internal SqliteConnection Inner
		{
			get
			{
				if (inner == null)
					throw new InvalidOperationException("Connection must be opened for this operation.");
				return inner;
			}
		}

		/// <summary>
		/// Opening an open connection does nothing. The server file and the user must exist.
		/// </summary>
		public override void Open()
		{
			if (inner != null)
				return;
			if (!File.Exists(Server))
				throw new InvalidOperationException("ORA-12154: TNS:could not resolve the connect identifier specified");
			SqliteConnection connection = new SqliteConnection("Data Source=" + Server);
			connection.Open();
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = "ATTACH DATABASE :file AS sys; CREATE TEMP TABLE dual (dummy TEXT, user TEXT); INSERT INTO dual VALUES ('X', :user);"
					+ "SELECT COUNT(*) FROM sys.all_users WHERE username = :user";
				command.Parameters.Add(new SqliteParameter(":file", Server));
				command.Parameters.Add(new SqliteParameter(":user", UserId));
				if (Convert.ToInt32(command.ExecuteScalar()) == 0)
				{
					connection.Close();
					throw new InvalidOperationException("ORA-01017: invalid username/password; logon denied");
				}
			}
			inner = connection;
		}

		public override void Close()
		{
			if (inner != null)
				inner.Close();
			inner = null;
		}

		public override DataTable GetSchema(string collectionName)
		{
			string sql;
			switch (collectionName.ToLowerInvariant())
			{
				case "users":
					sql = "SELECT username AS NAME, user_id AS ID, created AS CREATED FROM sys.all_users ORDER BY username";
					break;
				default:
					throw new ArgumentException("The requested collection (" + collectionName + ") is not defined.");
			}
			DataTable table = new DataTable(collectionName);
			using (OracleDataReader reader = new OracleCommand(sql, this).ExecuteReader())
				table.Load(reader);
			return table;
		}

		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException();
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			throw new NotSupportedException();
		}

		protected override DbCommand CreateDbCommand()
		{
			return new OracleCommand(null, this);
		}

		private string Setting(params string[] keys)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			object value;
			foreach (string key in keys)
				if (builder.TryGetValue(key, out value))
					return (string)value;
			return "";
		}

		[SqliteFunction(Name = "NVL", Arguments = 2, FuncType = FunctionType.Scalar)]
		private class NvlFunction : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				return args[0] == null || args[0] is DBNull ? args[1] : args[0];
			}
		}
	}
}
