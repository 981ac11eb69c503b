/*
 * Exposes ColumnModel properties through extension methods that read or write them directly. The
 * integer getters turn an unset nullable value into 0, so callers see an unset value and an
 * explicit 0 the same way.
 */
namespace Devart.Common.Entity.Design
{
  using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;

  internal static class ColumnModelExtensions
  {
    private const string MaxLengthKey = "MaxLength";
    private const string PrecisionKey = "Precision";
    private const string ScaleKey = "Scale";

    public static void SetDataType(this ColumnModel column, string value)
    {
      column.DataType = value;
    }

    public static string GetDataType(this ColumnModel column)
    {
      return column.DataType;
    }

    public static void SetDefaultValue(this ColumnModel column, string value)
    {
      column.DefaultValue = value;
    }

    public static string GetDefaultValue(this ColumnModel column)
    {
      return column.DefaultValue;
    }

    public static void SetMaxLength(this ColumnModel column, int value)
    {
      column.MaxLength = value;
    }

    public static int GetMaxLength(this ColumnModel column)
    {
      // An unset MaxLength comes back as 0 rather than null.
      return column.MaxLength.GetValueOrDefault();
    }

    public static void SetPrecision(this ColumnModel column, int value)
    {
      column.Precision = value;
    }

    public static void SetScale(this ColumnModel column, int value)
    {
      column.Scale = value;
    }

    public static void SetOrdinal(this ColumnModel column, int value)
    {
      column.Ordinal = value;
    }

    public static void SetPrimaryKeyOrdinal(this ColumnModel column, int value)
    {
      column.PrimaryKeyOrdinal = value;
    }

    public static int GetPrimaryKeyOrdinal(this ColumnModel column)
    {
      // A column outside the primary key normally has no ordinal, and this returns 0 for it, the
      // same as the first key column.
      return column.PrimaryKeyOrdinal.GetValueOrDefault();
    }
  }
}
