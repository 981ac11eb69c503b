/*
 * Turns a list of prepared operations into a SqlScript. Write builds the script from the
 * subclass's header and delimiter, then passes each operation in list order to the abstract
 * per-operation Write, which appends statements. The script stores the header and delimiter beside
 * the statements rather than between them.
 */
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;

namespace Devart.Common.Entity.Migrations
{
  /// <summary>
  /// Renders prepared operations as a script of statements.
  /// </summary>
  internal abstract class SqlWriter
  {
    /// <summary>
    /// An empty list gives a script with a header and delimiter but no statements.
    /// </summary>
    public SqlScript Write(List<PreparedOperation> operations)
    {
      var script = new SqlScript(GetHeader(), GetDelimiter());
      foreach (PreparedOperation operation in operations)
        Write(operation.Operation, script);
      return script;
    }

    protected abstract string GetHeader();

    protected abstract string GetDelimiter();

    protected abstract void Write(MigrationOperation operation, SqlScript script);
  }

  internal class SqlScript
  {
    private readonly List<SqlStatementEntry> _statements = new List<SqlStatementEntry>();
    private readonly string _header;
    private readonly string _delimiter;

    public SqlScript(string header, string delimiter)
    {
      _header = header;
      _delimiter = delimiter;
    }

    public void AddStatement(string sql)
    {
      _statements.Add(new SqlStatementEntry(sql));
    }

    public List<SqlStatementEntry> GetStatements()
    {
      // This is the live list, not a copy, so a caller's changes show in the script.
      return _statements;
    }

    public string GetHeader()
    {
      return _header;
    }

    public string GetDelimiter()
    {
      return _delimiter;
    }
  }

  internal class SqlStatementEntry
  {
    private readonly string _sql;

    public SqlStatementEntry(string sql)
    {
      _sql = sql;
    }

    public string GetSql()
    {
      return _sql;
    }
  }
}
