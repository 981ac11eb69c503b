/*
 * Entry point for EF6 migrations: Generate wraps the manifest token in an OracleProviderManifest
 * and passes it, with the operations, to a statement generator.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;

namespace Devart.Data.Oracle.Entity.Migrations
{
  /// <summary>
  /// The SQL generator EF6 migrations use for Oracle: set it with
  /// DbMigrationsConfiguration.SetSqlGenerator.
  /// </summary>
  public class OracleMigrationSqlGenerator : MigrationSqlGenerator
  {
    /// <summary>
    /// One generator, stamped with the UTC time this instance was made, serves every Generate call.
    /// </summary>
    private readonly OracleMigrationStatementGenerator _generator = new OracleMigrationStatementGenerator(DateTime.UtcNow);

    public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
    {
      return _generator.GenerateStatements(migrationOperations, new OracleProviderManifest(providerManifestToken));
    }
  }
}
