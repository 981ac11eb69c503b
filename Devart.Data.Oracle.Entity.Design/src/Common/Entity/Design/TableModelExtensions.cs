/*
 * Reads and writes TableModel.SchemaName through extension methods, which the base factory uses
 * when filtering and keying tables.
 */
namespace Devart.Common.Entity.Design
{
  using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;

  internal static class TableModelExtensions
  {
    public static void SetSchemaName(this TableModel table, string value)
    {
      table.SchemaName = value;
    }

    public static string GetSchemaName(this TableModel table)
    {
      return table.SchemaName;
    }
  }
}
