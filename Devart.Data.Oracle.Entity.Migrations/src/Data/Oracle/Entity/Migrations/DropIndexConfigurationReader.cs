/*
 * Builds an OracleDropIndexConfiguration from a migration operation's metadata. With no metadata
 * the result has Force false and CtxIndexSet null, and each absent key likewise keeps that
 * default.
 */
using System.Data.Entity.Migrations.Model;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  internal static class DropIndexConfigurationReader
  {
    #region OracleDropIndexConfiguration

    internal static OracleDropIndexConfiguration ReadDropIndexConfiguration(MigrationOperation op)
    {
      var config = new OracleDropIndexConfiguration();

      if (!MigrationOperationValues.HasMetadata(op))
        return config;

      config.Force = MigrationOperationValues.ReadBooleanMetadataValue(op, "Force", config.Force);
      config.CtxIndexSet = MigrationOperationValues.ReadStringMetadataValue(op, "CtxIndexSet", config.CtxIndexSet);

      return config;
    }

    #endregion
  }
}
