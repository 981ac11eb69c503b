/*
 * Turns Entity Framework migration operations into MigrationStatement objects. A subclass supplies
 * an operation batch and a SQL writer for the given manifest. The batch prepares the operations,
 * and the writer renders them into a script whose statements are copied out one by one. The
 * instance keeps the timestamp of its last batch, so each call compares its batch time with the
 * previous one to decide whether a script header is emitted.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using Devart.Common.Entity;

namespace Devart.Common.Entity.Migrations
{
  internal abstract class MigrationStatementGenerator
  {
    private DateTime _lastRunTime;
    private object _operationState;
    private object _sessionState;
    private object _providerContext;

    protected abstract OperationBatch CreateOperationBatch(ProviderManifest manifest);

    protected abstract SqlWriter CreateSqlWriter(ProviderManifest manifest);

    internal MigrationStatementGenerator(DateTime creationTimeUtc)
    {
      SetLastRunTime(creationTimeUtc);
    }

    /// <summary>
    /// Throws ArgumentNullException when migrationOperations is null; manifest is handed to the
    /// subclass factories without a check here.
    /// </summary>
    public IEnumerable<MigrationStatement> GenerateStatements(IEnumerable<MigrationOperation> migrationOperations, ProviderManifest manifest)
    {
      if (migrationOperations == null)
        throw new ArgumentNullException("migrationOperations");

      OperationBatch batch = CreateOperationBatch(manifest);
      List<PreparedOperation> preparedOperations = batch.Prepare(migrationOperations);
      SqlScript script = CreateSqlWriter(manifest).Write(preparedOperations);

      // The gap is measured against the previous batch, or the creation time on the first call,
      // before the stored time is replaced. A 5-second gap adds no header; 8 seconds or more does.
      TimeSpan elapsed = batch.GetTimestamp() - GetLastRunTime();
      SetLastRunTime(batch.GetTimestamp());

      // The header and delimiter are added only at design time when the call stack contains
      // ScriptUpdateRunner; otherwise each statement keeps the writer's bare SQL.
      bool isScriptRunner = false;
      if (RuntimeEnvironment.GetExecutionMode() == ExecutionMode.DesignTime)
        isScriptRunner = Environment.StackTrace.Contains("ScriptUpdateRunner");

      bool addHeader = elapsed >= new TimeSpan(0, 0, 8);

      var statements = new List<MigrationStatement>(script.GetStatements().Count);
      foreach (SqlStatementEntry entry in script.GetStatements())
      {
        var statement = new MigrationStatement();
        statement.Sql = entry.GetSql();
        if (isScriptRunner)
        {
          if (addHeader)
          {
            statement.Sql = script.GetHeader() + statement.Sql;
            // Clearing the flag puts the header on the first statement only.
            addHeader = false;
          }
          statement.Sql += script.GetDelimiter();
        }
        statement.SuppressTransaction = false;
        statements.Add(statement);
      }

      return statements;
    }

    internal DateTime GetLastRunTime()
    {
      return _lastRunTime;
    }

    private void SetLastRunTime(DateTime value)
    {
      _lastRunTime = value;
    }

    protected object GetOperationState()
    {
      return _operationState;
    }

    protected object GetSessionState()
    {
      return _sessionState;
    }

    protected object GetProviderContext()
    {
      return _providerContext;
    }
  }
}
