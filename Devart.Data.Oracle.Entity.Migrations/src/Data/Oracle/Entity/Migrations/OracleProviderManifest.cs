/*
 * Maps an EF migration column to an Oracle column type. Integer kinds get NUMBER of fixed width,
 * floating kinds BINARY_ types, and Binary and String lengths choose between a sized type and a
 * large-object type; Sized renders "TYPE(n)" with invariant digits.
 */
using System;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Globalization;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Migrations
{
  /// <summary>
  /// Gives each EF primitive type, with its facets, its Oracle column type.
  /// </summary>
  internal class OracleProviderManifest : ProviderManifest
  {
    public OracleProviderManifest(string providerManifestToken)
      : base(providerManifestToken)
    {
    }

    /// <summary>
    /// An explicit store type is taken as it is. Strings longer than VARCHAR2/NVARCHAR2 allow, or
    /// of no length, become CLOB/NCLOB; binaries longer than RAW allows become BLOB.
    /// </summary>
    public override string GetColumnType(ColumnModel column)
    {
      if (!string.IsNullOrEmpty(column.StoreType))
        return column.StoreType;

      int? length = column.MaxLength;
      switch (column.Type)
      {
        case PrimitiveTypeKind.Binary:
          // MaxLength 500 gives RAW(500); 3000, or no length at all, gives BLOB.
          return length.HasValue && length <= 2000 ? Sized("RAW", length.Value) : "BLOB";
        case PrimitiveTypeKind.Boolean:
          return "NUMBER(1)";
        case PrimitiveTypeKind.Byte:
        case PrimitiveTypeKind.SByte:
          return "NUMBER(3)";
        case PrimitiveTypeKind.Int16:
          return "NUMBER(5)";
        case PrimitiveTypeKind.Int32:
          return "NUMBER(10)";
        case PrimitiveTypeKind.Int64:
          return "NUMBER(19)";
        case PrimitiveTypeKind.Decimal:
          // Missing precision or scale default to 18 and 2: a bare decimal gives NUMBER(18,2), and
          // precision 10 alone gives NUMBER(10,2).
          return string.Format(CultureInfo.InvariantCulture, "NUMBER({0},{1})", column.Precision ?? 18, column.Scale ?? 2);
        case PrimitiveTypeKind.Double:
          return "BINARY_DOUBLE";
        case PrimitiveTypeKind.Single:
          return "BINARY_FLOAT";
        case PrimitiveTypeKind.Guid:
          return "RAW(16)";
        case PrimitiveTypeKind.DateTime:
          // With no precision set this gives TIMESTAMP(7).
          return Sized("TIMESTAMP", column.Precision ?? 7);
        case PrimitiveTypeKind.DateTimeOffset:
          return Sized("TIMESTAMP", column.Precision ?? 7) + " WITH TIME ZONE";
        case PrimitiveTypeKind.Time:
          return "INTERVAL DAY TO SECOND";
        case PrimitiveTypeKind.String:
          // An unset IsUnicode counts as Unicode, so N types are the default.
          bool unicode = column.IsUnicode ?? true;
          // Fixed length is checked before the limit; a fixed column with no length gets size 1.
          if (column.IsFixedLength == true)
            return Sized(unicode ? "NCHAR" : "CHAR", length ?? 1);
          // The limit is 2000 for Unicode and 4000 otherwise, so length 3000 gives NCLOB when
          // Unicode but VARCHAR2(3000) when not.
          if (length.HasValue && length <= (unicode ? 2000 : 4000))
            return Sized(unicode ? "NVARCHAR2" : "VARCHAR2", length.Value);
          return unicode ? "NCLOB" : "CLOB";
        default:
          throw new NotSupportedException(string.Format("Column {0} is of type {1}, which has no Oracle column type.", column.Name, column.Type));
      }
    }

    private static string Sized(string type, int size)
    {
      return type + "(" + size.ToString(CultureInfo.InvariantCulture) + ")";
    }
  }
}
