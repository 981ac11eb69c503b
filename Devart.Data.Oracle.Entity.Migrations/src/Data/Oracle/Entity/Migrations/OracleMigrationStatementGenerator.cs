/*
 * Binds the base statement generator to Oracle by creating the Oracle SQL writer and operation
 * batch. The batch receives the base's state objects and the last run time, read before
 * GenerateStatements replaces it.
 */
using System;
using System.Data.Entity.Migrations.Model;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  internal class OracleMigrationStatementGenerator : MigrationStatementGenerator
  {
    internal OracleMigrationStatementGenerator(DateTime creationTimeUtc)
      : base(creationTimeUtc)
    {
    }

    protected override SqlWriter CreateSqlWriter(ProviderManifest manifest)
    {
      // A manifest that is not an OracleProviderManifest makes this cast throw
      // InvalidCastException.
      return new OracleSqlWriter((OracleProviderManifest)manifest);
    }

    protected override OperationBatch CreateOperationBatch(ProviderManifest manifest)
    {
      return new OracleOperationBatch((OracleProviderManifest)manifest, GetOperationState(), GetSessionState(), GetProviderContext(), GetLastRunTime());
    }
  }
}
