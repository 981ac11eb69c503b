/*
 * Builds an OracleCreateIndexConfiguration from the metadata attached to a migration operation. A
 * fresh configuration supplies the defaults, and when the operation carries no metadata those
 * defaults are returned unchanged. Otherwise each setting is read by its key with the current
 * value as the fallback, so absent keys keep their defaults.
 */
using System.Data.Entity.Migrations.Model;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  internal static class CreateIndexConfigurationReader
  {
    #region OracleCreateIndexConfiguration

    internal static OracleCreateIndexConfiguration ReadCreateIndexConfiguration(MigrationOperation op)
    {
      var config = new OracleCreateIndexConfiguration();

      if (!MigrationOperationValues.HasMetadata(op))
        return config;

      config.IsBitmap = MigrationOperationValues.ReadBooleanMetadataValue(op, "IsBitmap", config.IsBitmap);
      config.Reversed = MigrationOperationValues.ReadBooleanMetadataValue(op, "Reversed", config.Reversed);
      config.Unsorted = MigrationOperationValues.ReadBooleanMetadataValue(op, "Unsorted", config.Unsorted);
      config.Unlogged = MigrationOperationValues.ReadBooleanMetadataValue(op, "Unlogged", config.Unlogged);
      config.Expression = MigrationOperationValues.ReadStringMetadataValue(op, "Expression", config.Expression);
      config.Tablespace = MigrationOperationValues.ReadStringMetadataValue(op, "Tablespace", config.Tablespace);
      config.CtxIndexType = ReadCtxIndexType(op, config.CtxIndexType);
      config.CtxIndexSet = MigrationOperationValues.ReadStringMetadataValue(op, "CtxIndexSet", config.CtxIndexSet);
      config.CtxIndexSetColumns = MigrationOperationValues.ReadStringMetadataValue(op, "CtxIndexSetColumns", config.CtxIndexSetColumns);
      config.CtxParameters = MigrationOperationValues.ReadStringMetadataValue(op, "CtxParameters", config.CtxParameters);

      return config;
    }

    /// <summary>
    /// CtxIndexType is read separately because the stored object is cast straight to the enum. A
    /// missing key returns the default, while a stored value of an incompatible type makes the cast
    /// throw.
    /// </summary>
    private static CtxIndexType ReadCtxIndexType(MigrationOperation op, CtxIndexType @default)
    {
      if (!MigrationOperationValues.HasMetadataValue(op, "CtxIndexType"))
        return @default;
      return (CtxIndexType)MigrationOperationValues.ReadMetadataValue(op, "CtxIndexType");
    }

    #endregion
  }
}
