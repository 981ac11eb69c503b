namespace Devart.Data.Oracle.Entity.Design
{
  using System.Data.Common;
  using Devart.Common.Entity.Design;
  using Microsoft.EntityFrameworkCore.Scaffolding;
  using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
  using Microsoft.Extensions.DependencyInjection;
  using Microsoft.Extensions.Logging;

  /// <summary>
  /// Reads an Oracle schema for EF Core reverse engineering from the dictionary views. The queries
  /// read every table the user can see; the base keeps the selected ones. Indexes that back a
  /// primary key are the key itself and are not read as indexes.
  /// </summary>
  internal class OracleDatabaseModelFactory : QueryDatabaseModelFactory
  {
    public OracleDatabaseModelFactory(ILoggerFactory loggerFactory)
      : base(loggerFactory)
    {
    }

    protected override DbConnection CreateConnection()
    {
      return new OracleConnection();
    }

    protected override TableQueries CreateQueries()
    {
      return new TableQueries();
    }

    protected override string GetTableListSql(DbConnection connection, TableSelectionSet tableSelectionSet)
    {
      return "SELECT owner, table_name FROM sys.all_tables ORDER BY owner, table_name";
    }

    /// <summary>
    /// Row: table key, name, type, nullable, default, char length, byte length, precision, scale,
    /// primary-key position.
    /// </summary>
    protected override string GetColumnsSql(DbConnection connection, TableQueries queries)
    {
      return "SELECT c.owner || '.' || c.table_name, c.column_name, c.data_type, c.nullable, c.data_default, c.char_length, c.data_length, "
        + "c.data_precision, c.data_scale, (SELECT cc.position FROM sys.all_constraints k JOIN sys.all_cons_columns cc "
        + "ON cc.owner = k.owner AND cc.constraint_name = k.constraint_name WHERE k.constraint_type = 'P' AND k.owner = c.owner "
        + "AND k.table_name = c.table_name AND cc.column_name = c.column_name) "
        + "FROM sys.all_tab_columns c ORDER BY c.owner, c.table_name, c.column_id";
    }

    protected override void ReadColumn(ColumnModel column, DbDataReader reader)
    {
      column.Name = reader.GetString(1);
      string dataType = reader.GetString(2);
      column.SetDataType(dataType);
      column.IsNullable = reader.GetString(3) == "Y";
      if (!reader.IsDBNull(4))
        column.SetDefaultValue(reader.GetString(4).Trim());
      // Character columns are measured in characters, RAW in bytes.
      if (!reader.IsDBNull(5) && reader.GetInt32(5) > 0)
        column.SetMaxLength(reader.GetInt32(5));
      else if (dataType == "RAW")
        column.SetMaxLength(reader.GetInt32(6));
      if (!reader.IsDBNull(7))
        column.SetPrecision(reader.GetInt32(7));
      if (!reader.IsDBNull(8))
        column.SetScale(reader.GetInt32(8));
      if (!reader.IsDBNull(9))
        column.SetPrimaryKeyOrdinal(reader.GetInt32(9));
    }

    protected override string GetForeignKeysSql(DbConnection connection, TableQueries queries)
    {
      return "SELECT k.constraint_name, k.owner || '.' || k.table_name, c.column_name, r.owner || '.' || r.table_name, rc.column_name, "
        + "c.position, k.delete_rule FROM sys.all_constraints k "
        + "JOIN sys.all_cons_columns c ON c.owner = k.owner AND c.constraint_name = k.constraint_name "
        + "JOIN sys.all_constraints r ON r.owner = k.r_owner AND r.constraint_name = k.r_constraint_name "
        + "JOIN sys.all_cons_columns rc ON rc.owner = r.owner AND rc.constraint_name = r.constraint_name AND rc.position = c.position "
        + "WHERE k.constraint_type = 'R' ORDER BY k.owner, k.table_name, k.constraint_name, c.position";
    }

    protected override string GetIndexesSql(DbConnection connection, TableQueries queries)
    {
      return "SELECT i.index_name, i.table_owner || '.' || i.table_name, c.column_name, c.column_position, i.uniqueness "
        + "FROM sys.all_indexes i JOIN sys.all_ind_columns c ON c.index_owner = i.owner AND c.index_name = i.index_name "
        + "WHERE NOT EXISTS (SELECT 1 FROM sys.all_constraints k WHERE k.constraint_type = 'P' AND k.index_owner = i.owner "
        + "AND k.index_name = i.index_name) ORDER BY i.table_owner, i.table_name, i.index_name, c.column_position";
    }

    protected override bool ParseIsUnique(object value)
    {
      return (string)value == "UNIQUE";
    }
  }

  /// <summary>
  /// The provider's design-time services, which the EF Core tools configure to reverse engineer a
  /// database.
  /// </summary>
  public class OracleDesignTimeServices
  {
    public virtual IServiceCollection ConfigureDesignTimeServices(IServiceCollection serviceCollection)
    {
      return serviceCollection.AddSingleton<IDatabaseModelFactory, OracleDatabaseModelFactory>();
    }
  }
}
