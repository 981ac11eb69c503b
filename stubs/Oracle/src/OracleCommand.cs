// Stand-in for the provider's command, parameter and reader classes: SQL text with :name
// parameters runs on SQLite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace Devart.Data.Oracle
{
	public class OracleCommand : Devart.Data.DbCommandBase
	{
		private readonly OracleParameterCollection parameters = new OracleParameterCollection();
		private CommandType commandType = CommandType.Text;

		public OracleCommand()
		{
		}

		public OracleCommand(string commandText, OracleConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
		}

		public override string CommandText { get; set; }

		public override int CommandTimeout { get; set; }

		public override CommandType CommandType
		{
			get { return commandType; }
			set { commandType = value; }
		}

		public new OracleConnection Connection { get; set; }

		public new OracleParameterCollection Parameters
		{
			get { return parameters; }
		}

		public override bool DesignTimeVisible { get; set; }

		public override UpdateRowSource UpdatedRowSource { get; set; }

		protected override DbConnection DbConnection
		{
			get { return Connection; }
			set { Connection = (OracleConnection)value; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return parameters; }
		}

		protected override DbTransaction DbTransaction { get; set; }

		public new OracleDataReader ExecuteReader()
		{
			return new OracleDataReader(CreateSqliteCommand().ExecuteReader());
		}

		public new OracleDataReader ExecuteReader(CommandBehavior behavior)
		{
			return ExecuteReader();
		}

		public override int ExecuteNonQuery()
		{
			return CreateSqliteCommand().ExecuteNonQuery();
		}

		public override object ExecuteScalar()
		{
			return CreateSqliteCommand().ExecuteScalar();
		}

		public override void Cancel()
		{
		}

		public override void Prepare()
		{
		}

		protected override DbParameter CreateDbParameter()
		{
			return new OracleParameter();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return ExecuteReader();
		}

		/// <summary>
		/// SQL text runs as it is. The stand-in server runs a stored procedure that returns a
		/// cursor by running the query kept for it, with the command's parameters.
		/// </summary>
		private SqliteCommand CreateSqliteCommand()
		{
			SqliteCommand command = Connection.Inner.CreateCommand();
			command.CommandText = CommandType == CommandType.Text ? CommandText : OracleCommandBuilder.GetCursorSql(this);
			foreach (OracleParameter parameter in parameters)
				command.Parameters.Add(new SqliteParameter(":" + parameter.ParameterName.TrimStart(':'), parameter.Value ?? DBNull.Value));
			return command;
		}
	}

	public class OracleParameter : DbParameter
	{
		private string parameterName = "";
		private string sourceColumn = "";
		private ParameterDirection direction = ParameterDirection.Input;
		private OracleDbType oracleDbType = OracleDbType.VarChar;

		public OracleParameter()
		{
		}

		public OracleParameter(string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}

		public OracleParameter(string parameterName, OracleDbType oracleDbType)
		{
			ParameterName = parameterName;
			OracleDbType = oracleDbType;
		}

		public OracleDbType OracleDbType
		{
			get { return oracleDbType; }
			set { oracleDbType = value; }
		}

		public string ObjectTypeName { get; set; }

		public int ArrayLength { get; set; }

		public override DbType DbType { get; set; }

		public override ParameterDirection Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		public override bool IsNullable { get; set; }

		public override string ParameterName
		{
			get { return parameterName; }
			set { parameterName = value ?? ""; }
		}

		public override int Size { get; set; }

		public override string SourceColumn
		{
			get { return sourceColumn; }
			set { sourceColumn = value ?? ""; }
		}

		public override bool SourceColumnNullMapping { get; set; }

		public override DataRowVersion SourceVersion { get; set; }

		public override object Value { get; set; }

		/// <summary>
		/// An element of an array-bound value.
		/// </summary>
		public object this[int index]
		{
			get { return ((object[])Value)[index]; }
			set
			{
				object[] values = Value as object[];
				if (values == null || values.Length < ArrayLength)
				{
					object[] resized = new object[ArrayLength];
					if (values != null)
						Array.Copy(values, resized, Math.Min(values.Length, resized.Length));
					Value = values = resized;
				}
				values[index] = value;
			}
		}

		public override void ResetDbType()
		{
		}
	}

	public class OracleParameterCollection : DbParameterCollection
	{
		private readonly List<OracleParameter> items = new List<OracleParameter>();

		public new OracleParameter this[int index]
		{
			get { return items[index]; }
		}

		public new OracleParameter this[string parameterName]
		{
			get { return items[IndexOf(parameterName)]; }
		}

		public OracleParameter Add(OracleParameter parameter)
		{
			items.Add(parameter);
			return parameter;
		}

		public override int Count
		{
			get { return items.Count; }
		}

		public override object SyncRoot
		{
			get { return items; }
		}

		public override int Add(object value)
		{
			items.Add((OracleParameter)value);
			return items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values)
				Add(value);
		}

		public override void Clear()
		{
			items.Clear();
		}

		public override bool Contains(object value)
		{
			return items.Contains((OracleParameter)value);
		}

		public override bool Contains(string value)
		{
			return IndexOf(value) >= 0;
		}

		public override void CopyTo(Array array, int index)
		{
			((ICollection)items).CopyTo(array, index);
		}

		public override IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		public override int IndexOf(object value)
		{
			return items.IndexOf((OracleParameter)value);
		}

		/// <summary>
		/// Names are matched ignoring case, as Oracle does for unquoted names.
		/// </summary>
		public override int IndexOf(string parameterName)
		{
			return items.FindIndex(item => string.Equals(item.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
		}

		public override void Insert(int index, object value)
		{
			items.Insert(index, (OracleParameter)value);
		}

		public override void Remove(object value)
		{
			items.Remove((OracleParameter)value);
		}

		public override void RemoveAt(int index)
		{
			items.RemoveAt(index);
		}

		public override void RemoveAt(string parameterName)
		{
			items.RemoveAt(IndexOf(parameterName));
		}

		protected override DbParameter GetParameter(int index)
		{
			return items[index];
		}

		protected override DbParameter GetParameter(string parameterName)
		{
			return this[parameterName];
		}

		protected override void SetParameter(int index, DbParameter value)
		{
			items[index] = (OracleParameter)value;
		}

		protected override void SetParameter(string parameterName, DbParameter value)
		{
			items[IndexOf(parameterName)] = (OracleParameter)value;
		}
	}

	/// <summary>
	/// Reads SQLite rows as Oracle gives them: integers are converted, since SQLite keeps every
	/// integer as 64 bits; an empty string reads as NULL; a name written in lower case (an
	/// unquoted one) reads in upper case.
	/// </summary>
	public class OracleDataReader : DbDataReader
	{
		private readonly DbDataReader inner;

		internal OracleDataReader(DbDataReader inner)
		{
			this.inner = inner;
		}

		public override object this[int ordinal] { get { return inner[ordinal]; } }
		public override object this[string name] { get { return inner[name]; } }
		public override int Depth { get { return inner.Depth; } }
		public override int FieldCount { get { return inner.FieldCount; } }
		public override bool HasRows { get { return inner.HasRows; } }
		public override bool IsClosed { get { return inner.IsClosed; } }
		public override int RecordsAffected { get { return inner.RecordsAffected; } }
		public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(inner.GetValue(ordinal)); }
		public override byte GetByte(int ordinal) { return Convert.ToByte(inner.GetValue(ordinal)); }
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override char GetChar(int ordinal) { return inner.GetChar(ordinal); }
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }
		public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(inner.GetValue(ordinal)); }
		public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(inner.GetValue(ordinal)); }
		public override double GetDouble(int ordinal) { return Convert.ToDouble(inner.GetValue(ordinal)); }
		public override IEnumerator GetEnumerator() { return inner.GetEnumerator(); }
		public override Type GetFieldType(int ordinal) { return inner.GetFieldType(ordinal); }
		public override float GetFloat(int ordinal) { return Convert.ToSingle(inner.GetValue(ordinal)); }
		public override Guid GetGuid(int ordinal) { return inner.GetGuid(ordinal); }
		public override short GetInt16(int ordinal) { return Convert.ToInt16(inner.GetValue(ordinal)); }
		public override int GetInt32(int ordinal) { return Convert.ToInt32(inner.GetValue(ordinal)); }
		public override long GetInt64(int ordinal) { return Convert.ToInt64(inner.GetValue(ordinal)); }
		public override string GetName(int ordinal) { return OracleName(inner.GetName(ordinal)); }

		private static string OracleName(string name)
		{
			return name == name.ToLowerInvariant() ? name.ToUpperInvariant() : name;
		}
		public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
		/// <summary>
		/// The columns' Oracle type names are added as TypeName.
		/// </summary>
		public override DataTable GetSchemaTable()
		{
			DataTable schema = inner.GetSchemaTable();
			schema.Columns.Add("TypeName", typeof(string));
			for (int i = 0; i < schema.Rows.Count; i++)
			{
				schema.Rows[i][SchemaTableColumn.ColumnName] = OracleName((string)schema.Rows[i][SchemaTableColumn.ColumnName]);
				string declared = inner.GetDataTypeName(i).ToUpperInvariant();
				int parenthesis = declared.IndexOf('(');
				declared = parenthesis < 0 ? declared : declared.Substring(0, parenthesis);
				schema.Rows[i]["TypeName"] = declared == "INTEGER" || declared == "REAL" ? "NUMBER" : declared == "TEXT" || declared == "" ? "VARCHAR2" : declared;
			}
			return schema;
		}
		public override string GetString(int ordinal) { return Convert.ToString(inner.GetValue(ordinal)); }
		public override object GetValue(int ordinal) { object value = inner.GetValue(ordinal); return "".Equals(value) ? DBNull.Value : value; }
		public override bool IsDBNull(int ordinal) { return GetValue(ordinal) is DBNull; }

		public override int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
				values[i] = GetValue(i);
			return count;
		}
		public override bool NextResult() { return inner.NextResult(); }
		public override bool Read() { return inner.Read(); }
		public override void Close() { inner.Close(); }
	}
}
