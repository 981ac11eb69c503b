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
		OracleTimesTen,
		OfficeLite
	}

	public class OracleConnection : DbConnection
	{
		private string connectionString = "";
		private SqliteConnection inner;

		static OracleConnection()
		{
			SqliteFunction.RegisterFunction(typeof(NvlFunction));
			SqliteFunction.RegisterFunction(typeof(DecodeFunction));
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

		public string Sid
		{
			get { return Setting("SID"); }
		}

		public Version ShortServerVersion
		{
			get { return new Version(11, 2); }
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

		public OracleCommand CreateCommand(string commandText)
		{
			return new OracleCommand(commandText, this);
		}

		public override DataTable GetSchema(string collectionName)
		{
			return GetSchema(collectionName, null);
		}

		/// <summary>
		/// Metadata collections read from the dictionary; a null restriction matches anything.
		/// </summary>
		public override DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			string sql;
			switch (collectionName.ToLowerInvariant())
			{
				case "users":
					sql = "SELECT username AS NAME, user_id AS ID, created AS CREATED FROM sys.all_users WHERE (:p0 IS NULL OR username = :p0) ORDER BY username";
					break;
				case "tables":
					sql = "SELECT owner AS SCHEMA, table_name AS NAME FROM sys.all_tables WHERE (:p0 IS NULL OR owner = :p0) AND (:p1 IS NULL OR table_name = :p1) "
						+ "ORDER BY owner, table_name";
					break;
				case "views":
					sql = "SELECT owner AS SCHEMA, view_name AS NAME, text AS TEXT FROM sys.all_views WHERE (:p0 IS NULL OR owner = :p0) "
						+ "AND (:p1 IS NULL OR view_name = :p1) ORDER BY owner, view_name";
					break;
				case "columns":
				case "viewcolumns":
					sql = "SELECT owner AS SCHEMA, table_name AS TABLENAME, column_name AS NAME, column_id AS POSITION, data_type AS DATATYPE, "
						+ "data_length AS LENGTH, data_precision AS PRECISION, data_scale AS SCALE, nullable AS NULLABLE, data_default AS DEFAULTVALUE "
						+ "FROM sys.all_tab_columns c WHERE (:p0 IS NULL OR owner = :p0) AND (:p1 IS NULL OR table_name = :p1) AND (:p2 IS NULL OR column_name = :p2) "
						+ "AND " + (collectionName.ToLowerInvariant() == "columns" ? "NOT " : "") + "EXISTS (SELECT 1 FROM sys.all_views v "
						+ "WHERE v.owner = c.owner AND v.view_name = c.table_name) ORDER BY owner, table_name, column_id";
					break;
				case "foreignkeys":
					sql = "SELECT k.owner AS SCHEMA, k.table_name AS TABLENAME, k.constraint_name AS NAME, r.owner AS REFERENCEDSCHEMA, r.table_name AS REFERENCEDTABLE, "
						+ "k.delete_rule AS DELETERULE FROM sys.all_constraints k JOIN sys.all_constraints r ON r.owner = k.r_owner AND r.constraint_name = k.r_constraint_name "
						+ "WHERE k.constraint_type = 'R' AND (:p0 IS NULL OR k.owner = :p0) AND (:p1 IS NULL OR k.table_name = :p1) AND (:p2 IS NULL OR k.constraint_name = :p2) "
						+ "ORDER BY k.owner, k.table_name, k.constraint_name";
					break;
				case "fullforeignkeycolumns":
					sql = "SELECT k.owner AS SCHEMA, k.table_name AS TABLENAME, k.constraint_name AS NAME, c.column_name AS COLUMNNAME, c.position AS POSITION, "
						+ "r.owner AS REFERENCEDSCHEMA, r.table_name AS REFERENCEDTABLE, rc.column_name AS REFERENCEDCOLUMN FROM sys.all_constraints k "
						+ "JOIN sys.all_cons_columns c ON c.owner = k.owner AND c.constraint_name = k.constraint_name "
						+ "JOIN sys.all_constraints r ON r.owner = k.r_owner AND r.constraint_name = k.r_constraint_name "
						+ "JOIN sys.all_cons_columns rc ON rc.owner = r.owner AND rc.constraint_name = r.constraint_name AND rc.position = c.position "
						+ "WHERE k.constraint_type = 'R' AND (:p0 IS NULL OR k.owner = :p0) AND (:p1 IS NULL OR k.table_name = :p1) AND (:p2 IS NULL OR k.constraint_name = :p2) "
						+ "ORDER BY k.owner, k.table_name, k.constraint_name, c.position";
					break;
				default:
					throw new ArgumentException("The requested collection (" + collectionName + ") is not defined.");
			}
			OracleCommand command = new OracleCommand(sql, this);
			for (int i = 0; i < 3; i++)
				command.Parameters.Add(new OracleParameter("p" + i, restrictionValues != null && i < restrictionValues.Length ? restrictionValues[i] : null));
			DataTable table = new DataTable(collectionName);
			using (OracleDataReader reader = command.ExecuteReader())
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

		protected override DbProviderFactory DbProviderFactory
		{
			get { return OracleProviderFactory.Instance; }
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

		/// <summary>
		/// DECODE(value, search, result, ..., default).
		/// </summary>
		[SqliteFunction(Name = "DECODE", Arguments = -1, FuncType = FunctionType.Scalar)]
		private class DecodeFunction : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				for (int i = 1; i + 1 < args.Length; i += 2)
					if (Equals(args[0], args[i]))
						return args[i + 1];
				return args.Length % 2 == 0 ? args[args.Length - 1] : null;
			}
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
