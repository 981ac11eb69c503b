/*
 * Builds an EF Core scaffolding DatabaseModel from a live database in a fixed sequence. Create
 * checks its arguments, opens a connection from the subclass's CreateConnection, and then runs
 * PrepareConnection, GetDatabaseName, ReadTables, PopulateModel and FinalizeModel in that order.
 * PopulateModel runs only if at least one table was kept. Table rows come from subclass SQL and
 * are filtered against the TableSelectionSet, and each selection that matches is marked. Kept
 * tables are passed to PopulateModel through a dictionary keyed "schema.name", or by the bare name
 * when there is no schema. Subclasses fill the tables using the protected Add helpers.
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

  internal abstract class DatabaseModelFactoryBase : IDatabaseModelFactory
  {
    private ILogger logger;

    public DatabaseModelFactoryBase(ILoggerFactory loggerFactory)
    {
      Check.NotNull(loggerFactory, "loggerFactory");
      // The setter is private, so the logger is assigned only here, and subclasses read it through
      // the Logger property.
      this.Logger = loggerFactory.CreateLogger("Microsoft.EntityFrameworkCore.Tools");
    }

    DatabaseModel IDatabaseModelFactory.Create(string connectionString, TableSelectionSet tableSelectionSet)
    {
      Check.NotEmpty(connectionString, "connectionString");
      Check.NotNull(tableSelectionSet, "tableSelectionSet");

      return this.CreateModel(connectionString, tableSelectionSet);
    }

    private DatabaseModel CreateModel(string connectionString, TableSelectionSet tableSelectionSet)
    {
      // The connection is disposed once the model is built or a step throws, so the returned model
      // holds no live connection.
      using (DbConnection connection = this.CreateConnection())
      {
        connection.ConnectionString = connectionString;
        // The connection must be open before CreateModel, because every later step runs commands
        // on it.
        connection.Open();

        return this.CreateModel(connection, tableSelectionSet);
      }
    }

    private DatabaseModel CreateModel(DbConnection connection, TableSelectionSet tableSelectionSet)
    {
      this.PrepareConnection(connection);

      var databaseModel = new DatabaseModel();

      databaseModel.DatabaseName = this.GetDatabaseName(connection);

      this.ReadTables(databaseModel, connection, tableSelectionSet);
      // When every row was filtered out, subclasses never receive an empty lookup, but
      // FinalizeModel still runs.
      if (databaseModel.Tables.Any())
      {
        var tableLookup = this.CreateTableLookup(databaseModel);
        this.PopulateModel(databaseModel, connection, tableLookup);
      }

      this.FinalizeModel(databaseModel, connection);

      return databaseModel;
    }

    protected virtual void PrepareConnection(DbConnection connection)
    {
    }

    protected virtual string GetDatabaseName(DbConnection connection)
    {
      return connection.Database;
    }

    protected virtual void FinalizeModel(DatabaseModel model, DbConnection connection)
    {
    }

    protected abstract string GetTableListSql(DbConnection connection, TableSelectionSet tableSelectionSet);

    private void ReadTables(DatabaseModel model, DbConnection connection, TableSelectionSet tableSelectionSet)
    {
      using (DbCommand command = connection.CreateCommand())
      {
        // The subclass SQL may already narrow the rows, but the selection filter below is applied
        // to every row regardless.
        command.CommandText = this.GetTableListSql(connection, tableSelectionSet);

        using (DbDataReader reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            var table = new TableModel();
            this.ReadTable(table, reader);

            bool include = true;
            // A row is kept only if it passes every non-empty list, compared by exact
            // case-sensitive text. For example, with Schemas {"HR"} and Tables {"EMP"}, row (HR,
            // DEPT) is dropped and row (HR, EMP) is kept. The schema selection is marked before
            // the table check, so it can end up matched even when the row is then dropped. Only
            // the first equal selection is marked, so a duplicate entry stays unmatched.
            if (tableSelectionSet != null)
            {
              if (tableSelectionSet.Schemas.Any())
              {
                var schema = tableSelectionSet.Schemas.FirstOrDefault(selection => selection.Text == table.GetSchemaName());
                if (schema != null)
                  schema.IsMatched = true;
                else
                  include = false;
              }

              if (include && tableSelectionSet.Tables.Any())
              {
                var tableSelection = tableSelectionSet.Tables.FirstOrDefault(selection => selection.Text == table.Name);
                if (tableSelection != null)
                  tableSelection.IsMatched = true;
                else
                  include = false;
              }
            }

            if (include)
              model.Tables.Add(table);
          }
        }
      }
    }

    /// <summary>
    /// Column 0 holds a nullable schema and column 1 a non-null table name. A null schema leaves
    /// SchemaName unset.
    /// </summary>
    protected virtual void ReadTable(TableModel table, DbDataReader reader)
    {
      if (!reader.IsDBNull(0))
        table.SetSchemaName(reader.GetString(0));
      table.Name = reader.GetString(1);
    }

    private Dictionary<string, TableModel> CreateTableLookup(DatabaseModel model)
    {
      var map = new Dictionary<string, TableModel>(model.Tables.Count);

      foreach (var table in model.Tables)
      {
        // For example, schema "HR" and table "EMP" give the key "HR.EMP", and a null or empty
        // schema gives just "EMP". Subclass queries must return table keys in this same form. Add
        // throws if two tables produce the same key.
        string tableName = (string.IsNullOrEmpty(table.GetSchemaName()) ? "" : table.GetSchemaName() + ".") + table.Name;
        map.Add(tableName, table);
      }

      return map;
    }

    protected abstract void PopulateModel(DatabaseModel model, DbConnection connection, Dictionary<string, TableModel> tableLookup);

    protected abstract void ReadColumn(ColumnModel column, DbDataReader reader);

    protected void AddColumn(TableModel table, DbDataReader reader)
    {
      var column = new ColumnModel();
      column.Table = table;
      // The ordinal is the column's position in the list before it is added, so the first column
      // gets 0. Rows must therefore arrive in the intended column order for each table. ReadColumn
      // runs after Table and Ordinal are set, so it can read them or override them.
      column.Ordinal = table.Columns.Count;
      this.ReadColumn(column, reader);
      table.Columns.Add(column);
    }

    protected ForeignKeyModel AddForeignKey(TableModel table, TableModel principalTable, string name, object deleteAction)
    {
      ForeignKeyModel foreignKeyModel = new ForeignKeyModel();
      foreignKeyModel.Name = name;
      foreignKeyModel.Table = table;
      foreignKeyModel.PrincipalTable = principalTable;
      // If the action is null or cannot be parsed, OnDelete keeps the model's default.
      if (deleteAction != null)
      {
        ReferentialAction? onDelete = this.ParseReferentialAction(deleteAction);
        if (onDelete.HasValue)
          foreignKeyModel.OnDelete = onDelete;
      }

      table.ForeignKeys.Add(foreignKeyModel);
      return foreignKeyModel;
    }

    /// <summary>
    /// Matching ignores case, so "set null" gives SetNull. Spacing must be exact, so "SET_NULL"
    /// gives null, and any value that is not a string also gives null.
    /// </summary>
    protected virtual ReferentialAction? ParseReferentialAction(object value)
    {
      string onDeleteString = value as string;

      if (onDeleteString == null)
        return null;

      switch (onDeleteString.ToUpperInvariant())
      {
        case "NO ACTION":
          return ReferentialAction.NoAction;
        case "RESTRICT":
          return ReferentialAction.Restrict;
        case "CASCADE":
          return ReferentialAction.Cascade;
        case "SET NULL":
          return ReferentialAction.SetNull;
        case "SET DEFAULT":
          return ReferentialAction.SetDefault;
        default:
          return null;
      }
    }

    protected void AddForeignKeyColumn(
      ForeignKeyModel foreignKey,
      TableModel table,
      TableModel principalTable,
      string columnName,
      string principalColumnName,
      int ordinal)
    {
      // Both lookups use exact names. If a name is not found, Column or PrincipalColumn is left
      // null, but the entry is still added.
      ColumnModel column = table.Columns.FirstOrDefault(candidate => candidate.Name == columnName);
      ColumnModel principalColumn = principalTable.Columns.FirstOrDefault(candidate => candidate.Name == principalColumnName);
      var foreignKeyColumnModel = new ForeignKeyColumnModel();
      foreignKeyColumnModel.Column = column;
      foreignKeyColumnModel.PrincipalColumn = principalColumn;
      // A negative ordinal means the row had none, and Ordinal is left unset.
      if (ordinal >= 0)
        foreignKeyColumnModel.Ordinal = ordinal;
      foreignKey.Columns.Add(foreignKeyColumnModel);
    }

    protected IndexModel AddIndex(TableModel table, string name, object uniqueness)
    {
      var indexModel = new IndexModel();
      indexModel.Name = name;
      indexModel.Table = table;
      // When uniqueness is null, IsUnique is left unset; otherwise the subclass's ParseIsUnique
      // decides it.
      if (uniqueness != null)
        indexModel.IsUnique = this.ParseIsUnique(uniqueness);
      table.Indexes.Add(indexModel);
      return indexModel;
    }

    /// <summary>
    /// Returns false and adds nothing when the table has no column with that exact name. The reader
    /// is positioned on the current row, so overrides can read extra fields from it.
    /// </summary>
    protected virtual bool AddIndexColumn(IndexModel index, TableModel table, string columnName, int ordinal, DbDataReader reader)
    {
      ColumnModel column = table.Columns.FirstOrDefault(candidate => candidate.Name == columnName);
      bool isFound = column != null;
      if (isFound)
      {
        var indexColumnModel = new IndexColumnModel();
        indexColumnModel.Column = column;
        if (ordinal >= 0)
          indexColumnModel.Ordinal = ordinal;
        index.IndexColumns.Add(indexColumnModel);
      }

      return isFound;
    }

    protected abstract DbConnection CreateConnection();

    protected abstract bool ParseIsUnique(object value);

    public ILogger Logger
    {
      get { return this.logger; }
      private set { this.logger = value; }
    }
  }
}
