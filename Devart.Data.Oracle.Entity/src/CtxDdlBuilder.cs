using System;
using System.Globalization;
using System.Text;

namespace Devart.Data.Oracle.Entity
{
	/// <summary>
	/// Helper class to facilitate the generation of calls to CTX_* stored procedures.
	/// </summary>
	internal class CtxDdlBuilder
	{
		private StringBuilder _sql;
		private bool _first = true;

		/// <summary>
		/// Constructs the helper class and begins the output.
		/// </summary>
		public CtxDdlBuilder(string procName)
		{
			_sql = new StringBuilder(160);
			_sql.Append("BEGIN\n  ");
			_sql.Append("CTX_DDL.");
			_sql.Append(procName);
			_sql.Append("(");
		}

		/// <summary>
		/// Writes a string parameter value to the output.
		/// </summary>
		public void AddStringArgument(string val)
		{
			WriteNext();

			if (val == null)
				WriteNull();
			else
			{
				_sql.Append("'");
				// Each single quote is doubled so the value stays one literal, e.g. O'Brien
				// becomes 'O''Brien'.
				_sql.Append(val.Replace("'", "''"));
				_sql.Append("'");
			}
		}

		/// <summary>
		/// Writes a boolean parameter value to the output.
		/// </summary>
		public void AddBooleanArgument(bool val)
		{
			WriteNext();

			if (val)
				_sql.Append("TRUE");
			else
				_sql.Append("FALSE");
		}

		/// <summary>
		/// Writes a non-nullable integer parameter value to the output.
		/// </summary>
		public void AddIntArgument(int val)
		{
			WriteNext();
			WriteInteger(val);
		}

		/// <summary>
		/// Writes a nullable integer parameter value to the output.
		/// </summary>
		public void AddNullableIntArgument(int? val)
		{
			WriteNext();

			if (!val.HasValue)
				WriteNull();
			else
				WriteInteger(val.Value);
		}

		private void WriteInteger(int val)
		{
			// Invariant culture keeps the number free of locale-specific formatting.
			_sql.Append(val.ToString(CultureInfo.InvariantCulture));
		}

		private void WriteNull()
		{
			_sql.Append("NULL");
		}

		private void WriteNext()
		{
			// Only the first argument goes without a leading comma, so the call reads (a, b, c).
			if (_first)
				_first = false;
			else
				_sql.Append(", ");
		}

		public override string ToString()
		{
			// The builder is left unchanged, so later arguments still land inside the parentheses.
			return _sql + ");\nEND;";
		}
	}
}
