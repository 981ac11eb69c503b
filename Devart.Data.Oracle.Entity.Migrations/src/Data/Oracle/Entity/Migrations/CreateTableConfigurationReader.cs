/*
 * Builds an OracleCreateTableConfiguration from a migration operation's metadata, keeping the
 * constructor defaults for absent keys or when there is no metadata at all.
 */
using System.Data.Entity.Migrations.Model;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  internal static class CreateTableConfigurationReader
  {
    #region OracleCreateTableConfiguration

    internal static OracleCreateTableConfiguration ReadCreateTableConfiguration(MigrationOperation op)
    {
      var config = new OracleCreateTableConfiguration();

      if (!MigrationOperationValues.HasMetadata(op))
        return config;

      // The fallback here is the provider's default tablespace, which the configuration's
      // constructor assigns, so an absent key does not leave Tablespace unset.
      config.Tablespace = MigrationOperationValues.ReadStringMetadataValue(op, "Tablespace", config.Tablespace);
      config.Unlogged = MigrationOperationValues.ReadBooleanMetadataValue(op, "Unlogged", config.Unlogged);
      config.IdentityTriggerName = MigrationOperationValues.ReadStringMetadataValue(op, "IdentityTriggerName", config.IdentityTriggerName);
      config.IdentitySequenceName = MigrationOperationValues.ReadStringMetadataValue(op, "IdentitySequenceName", config.IdentitySequenceName);

      return config;
    }

    #endregion
  }
}
