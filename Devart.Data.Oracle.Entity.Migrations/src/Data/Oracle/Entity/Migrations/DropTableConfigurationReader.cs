/*
 * Builds an OracleDropTableConfiguration from a migration operation's metadata, returning the
 * constructor defaults when there is none.
 */
using System.Data.Entity.Migrations.Model;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  internal static class DropTableConfigurationReader
  {
    #region OracleDropTableConfiguration

    internal static OracleDropTableConfiguration ReadDropTableConfiguration(MigrationOperation op)
    {
      var config = new OracleDropTableConfiguration();

      if (!MigrationOperationValues.HasMetadata(op))
        return config;

      // The generic read is used because this setting is a nullable bool; its fallback is the
      // current value, which is null as constructed.
      config.IdentitySequenceDroppingEnabled = MigrationOperationValues.ReadMetadataValue(op, "IdentitySequenceDroppingEnabled", config.IdentitySequenceDroppingEnabled);
      config.IdentitySequenceName = MigrationOperationValues.ReadStringMetadataValue(op, "IdentitySequenceName", config.IdentitySequenceName);

      return config;
    }

    #endregion
  }
}
