/*
 * Fills the selected tables with three batch queries instead of one query per table. PopulateModel
 * registers every kept table in a TableQueries object from CreateQueries. It then reads columns,
 * foreign keys and indexes in that order, each with SQL supplied by the subclass. Columns must be
 * loaded first, because foreign-key and index reading look up columns by name in tables that are
 * already filled. Every row is routed to its table through the base class's lookup, and rows for
 * tables outside the lookup are skipped. Foreign keys and indexes span several rows, which are
 * grouped by "table key.constraint name".
 */
namespace Devart.Common.Entity.Design
{
  using System;
  using System.Collections.Generic;
  using System.Data.Common;
  using System.Linq;
  using Microsoft.EntityFrameworkCore.Migrations;
  using Microsoft.EntityFrameworkCore.Scaffolding;
  using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
  using Microsoft.Extensions.Logging;

  internal abstract class QueryDatabaseModelFactory : DatabaseModelFactoryBase
  {
    public QueryDatabaseModelFactory(ILoggerFactory loggerFactory)
      : base(loggerFactory)
    {
    }

    protected abstract TableQueries CreateQueries();

    protected override void PopulateModel(DatabaseModel model, DbConnection connection, Dictionary<string, TableModel> tableLookup)
    {
      TableQueries queries = this.CreateQueries();
      foreach (var table in model.Tables)
        queries.AddTable(table.GetSchemaName(), table.Name);

      this.ReadColumns(model, connection, queries, tableLookup);
      this.ReadForeignKeys(model, connection, queries, tableLookup);
      this.ReadIndexes(model, connection, queries, tableLookup);
    }

    protected abstract string GetColumnsSql(DbConnection connection, TableQueries queries);

    private void ReadColumns(DatabaseModel model, DbConnection connection, TableQueries queries, Dictionary<string, TableModel> tableLookup)
    {
      using (DbCommand command = connection.CreateCommand())
      {
        command.CommandText = this.GetColumnsSql(connection, queries);

        using (DbDataReader reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            // The key must match the lookup format, for example "HR.EMP", or "EMP" when there is
            // no schema. Overrides can build the key from other columns.
            string tableKey = this.ReadTableName(reader);
            if (tableLookup.TryGetValue(tableKey, out var table))
              this.AddColumn(table, reader);
          }
        }
      }
    }

    protected virtual string ReadTableName(DbDataReader reader)
    {
      return reader.GetString(0);
    }

    protected abstract string GetForeignKeysSql(DbConnection connection, TableQueries queries);

    private void ReadForeignKeys(DatabaseModel model, DbConnection connection, TableQueries queries, Dictionary<string, TableModel> tableLookup)
    {
      using (DbCommand command = connection.CreateCommand())
      {
        command.CommandText = this.GetForeignKeysSql(connection, queries);

        using (DbDataReader reader = command.ExecuteReader())
        {
          var keyMap = new Dictionary<string, ForeignKeyModel>();
          while (reader.Read())
          {
            // The row layout is: 0 constraint name, 1 table key, 2 column, 3 principal table key,
            // 4 principal column, 5 nullable ordinal, 6 nullable delete action.
            string foreignKeyName = reader.GetString(0);
            string tableName = reader.GetString(1);
            string principalTableName = reader.GetString(3);
            // Both tables must be in the lookup, so a key that references a table outside the
            // selection is skipped.
            if (tableLookup.TryGetValue(tableName, out var table)
              && tableLookup.TryGetValue(principalTableName, out var principalTable))
            {
              // The table key is included so that equal constraint names in different tables stay
              // apart, for example "HR.EMP.FK1". The delete action is read only from the first row
              // of each key.
              string keyLookup = tableName + "." + foreignKeyName;
              keyMap.TryGetValue(keyLookup, out var foreignKey);
              if (foreignKey == null)
              {
                object deleteAction = reader.IsDBNull(6) ? null : reader.GetValue(6);
                foreignKey = this.AddForeignKey(table, principalTable, foreignKeyName, deleteAction);
                keyMap.Add(keyLookup, foreignKey);
              }

              string columnName = reader.GetString(2);
              string principalColumnName = reader.GetString(4);
              // A null ordinal becomes -1, which AddForeignKeyColumn treats as unset.
              int ordinal = reader.IsDBNull(5) ? -1 : reader.GetInt32(5);

              this.AddForeignKeyColumn(foreignKey, table, principalTable, columnName, principalColumnName, ordinal);
            }
          }
        }
      }
    }

    protected abstract string GetIndexesSql(DbConnection connection, TableQueries queries);

    /// <summary>
    /// The row layout is: 0 index name, 1 table key, 2 column, 3 nullable ordinal, 4 nullable
    /// uniqueness.
    /// </summary>
    protected virtual void ReadIndexes(DatabaseModel model, DbConnection connection, TableQueries queries, Dictionary<string, TableModel> tableLookup)
    {
      using (DbCommand command = connection.CreateCommand())
      {
        command.CommandText = this.GetIndexesSql(connection, queries);
        List<IndexModel> indexesToBeFiltered = null;

        using (DbDataReader reader = command.ExecuteReader())
        {
          var indices = new Dictionary<string, IndexModel>(StringComparer.Ordinal);
          while (reader.Read())
          {
            string index = reader.GetString(0);
            string tableName = reader.GetString(1);
            TableModel table = null;
            if (tableLookup.TryGetValue(tableName, out table))
            {
              string compositeIndexName = tableName + "." + index;
              indices.TryGetValue(compositeIndexName, out var indexModel);
              if (indexModel == null)
              {
                object uniqueness = reader.IsDBNull(4) ? null : reader.GetValue(4);
                indexModel = this.AddIndex(table, index, uniqueness);
                indices.Add(compositeIndexName, indexModel);
              }

              string columnName = reader.GetString(2);
              int ordinal = reader.IsDBNull(3) ? -1 : reader.GetInt32(3);
              // If any column of an index is not found in its table, the whole index is marked for
              // removal. Its other columns stay on the model that is removed.
              if (!this.AddIndexColumn(indexModel, table, columnName, ordinal, reader))
              {
                if (indexesToBeFiltered == null)
                  indexesToBeFiltered = new List<IndexModel>();

                // The Contains check keeps an index from being listed again when several of its
                // columns are missing.
                if (!indexesToBeFiltered.Contains(indexModel))
                  indexesToBeFiltered.Add(indexModel);
              }
            }
          }
        }

        // Removal waits until every row has been read, because later rows of the same index still
        // reach it through the indices dictionary.
        if (indexesToBeFiltered != null)
        {
          foreach (var foundInvalidIndex in indexesToBeFiltered)
            foundInvalidIndex.Table.Indexes.Remove(foundInvalidIndex);
        }
      }
    }
  }
}
