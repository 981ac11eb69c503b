/*
 * Renders EF6 migration operations as Oracle statements, adding one or more to the SqlScript per
 * operation, dispatched on its runtime type. Table and index options come from Oracle
 * configuration objects read off each operation, and column types come from the manifest given at
 * construction. Names of the form schema.name are split at the first dot and each part is
 * double-quoted. History rows that hold binary data become PL/SQL blocks that fill BLOBs piece by
 * piece.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  /// <summary>
  /// Writes migration operations as Oracle statements. Names are quoted; EF's default "dbo" schema
  /// stands for the connected user, so it is left out.
  /// </summary>
  internal class OracleSqlWriter : SqlWriter
  {
    private readonly OracleProviderManifest _manifest;

    public OracleSqlWriter(OracleProviderManifest manifest)
    {
      _manifest = manifest;
    }

    protected override string GetHeader()
    {
      // The stamp is local time from DateTime.Now, formatted with invariant culture, and the
      // header ends in a newline.
      return string.Format(CultureInfo.InvariantCulture, "-- Migration script for {0}, generated {1:yyyy-MM-dd HH:mm:ss}\n", _manifest.GetToken(), DateTime.Now);
    }

    /// <summary>
    /// A slash on its own line ends both plain statements and PL/SQL blocks in a script.
    /// </summary>
    protected override string GetDelimiter()
    {
      return "\n/\n";
    }

    protected override void Write(MigrationOperation operation, SqlScript script)
    {
      // An operation type with no case below throws NotSupportedException, so generation stops
      // there.
      switch (operation)
      {
        case CreateTableOperation createTable:
          WriteCreateTable(createTable, script);
          break;
        case DropTableOperation dropTable:
          WriteDropTable(dropTable, script);
          break;
        case CreateIndexOperation createIndex:
          WriteCreateIndex(createIndex, script);
          break;
        case DropIndexOperation dropIndex:
          WriteDropIndex(dropIndex, script);
          break;
        case AddColumnOperation addColumn:
          // Add and alter share ColumnDefinition, so MODIFY restates the type, default and
          // nullability in full.
          script.AddStatement("ALTER TABLE " + QuoteName(addColumn.Table) + " ADD (" + ColumnDefinition(addColumn.Column) + ")");
          break;
        case AlterColumnOperation alterColumn:
          script.AddStatement("ALTER TABLE " + QuoteName(alterColumn.Table) + " MODIFY (" + ColumnDefinition(alterColumn.Column) + ")");
          break;
        case DropColumnOperation dropColumn:
          script.AddStatement("ALTER TABLE " + QuoteName(dropColumn.Table) + " DROP COLUMN " + Quote(dropColumn.Name));
          break;
        case RenameColumnOperation renameColumn:
          script.AddStatement("ALTER TABLE " + QuoteName(renameColumn.Table) + " RENAME COLUMN " + Quote(renameColumn.Name) + " TO " + Quote(renameColumn.NewName));
          break;
        case RenameTableOperation renameTable:
          // RENAME TO takes an unqualified name, so a schema in NewName is stripped: "HR.Posts"
          // renames the table to "Posts" in its own schema.
          script.AddStatement("ALTER TABLE " + QuoteName(renameTable.Name) + " RENAME TO " + Quote(BareName(renameTable.NewName)));
          break;
        case RenameIndexOperation renameIndex:
          // The index name takes the table's schema: table "HR.Blogs" with index "IX_A" gives
          // "HR"."IX_A".
          script.AddStatement("ALTER INDEX " + QuoteName(Qualify(renameIndex.Table, renameIndex.Name)) + " RENAME TO " + Quote(renameIndex.NewName));
          break;
        case AddPrimaryKeyOperation addPrimaryKey:
          script.AddStatement("ALTER TABLE " + QuoteName(addPrimaryKey.Table) + " ADD " + PrimaryKeyConstraint(addPrimaryKey));
          break;
        case DropPrimaryKeyOperation dropPrimaryKey:
          script.AddStatement("ALTER TABLE " + QuoteName(dropPrimaryKey.Table) + " DROP CONSTRAINT " + Quote(dropPrimaryKey.Name));
          break;
        case AddForeignKeyOperation addForeignKey:
          // Both column lists keep their given order; ON DELETE CASCADE is the only delete rule
          // written, and nothing is added when CascadeDelete is false.
          script.AddStatement("ALTER TABLE " + QuoteName(addForeignKey.DependentTable) + " ADD CONSTRAINT " + Quote(addForeignKey.Name)
            + " FOREIGN KEY (" + QuoteColumns(addForeignKey.DependentColumns) + ") REFERENCES " + QuoteName(addForeignKey.PrincipalTable)
            + " (" + QuoteColumns(addForeignKey.PrincipalColumns) + ")" + (addForeignKey.CascadeDelete ? " ON DELETE CASCADE" : ""));
          break;
        case DropForeignKeyOperation dropForeignKey:
          script.AddStatement("ALTER TABLE " + QuoteName(dropForeignKey.DependentTable) + " DROP CONSTRAINT " + Quote(dropForeignKey.Name));
          break;
        case SqlOperation sql:
          // Custom SQL is added exactly as given, with no quoting.
          script.AddStatement(sql.Sql);
          break;
        case HistoryOperation history:
          // Each command tree becomes its own statement or PL/SQL block, in order.
          foreach (DbModificationCommandTree commandTree in history.CommandTrees)
            WriteHistoryCommand(commandTree, script);
          break;
        default:
          throw new NotSupportedException(string.Format("The migration operation {0} is not supported by the Oracle migration SQL generator.", operation.GetType().Name));
      }
    }

    /// <summary>
    /// A numeric identity column is filled from a sequence by a trigger; a Guid one by SYS_GUID().
    /// </summary>
    private void WriteCreateTable(CreateTableOperation op, SqlScript script)
    {
      OracleCreateTableConfiguration config = CreateTableConfigurationReader.ReadCreateTableConfiguration(op);
      var sql = new StringBuilder("CREATE TABLE ").Append(QuoteName(op.Name)).Append(" (\n  ");
      // Columns keep model order; a primary key, if present, follows them as a named inline
      // constraint.
      sql.Append(string.Join(",\n  ", op.Columns.Select(ColumnDefinition)));
      if (op.PrimaryKey != null)
        sql.Append(",\n  ").Append(PrimaryKeyConstraint(op.PrimaryKey));
      sql.Append("\n)");
      // NOLOGGING and TABLESPACE follow the closing parenthesis; the tablespace is appended as
      // given, without quotes.
      if (config.Unlogged)
        sql.Append("\nNOLOGGING");
      if (!string.IsNullOrEmpty(config.Tablespace))
        sql.Append("\nTABLESPACE ").Append(config.Tablespace);
      script.AddStatement(sql.ToString());

      // Guid identity columns are skipped here because ColumnDefinition gives them DEFAULT
      // SYS_GUID().
      foreach (ColumnModel column in op.Columns.Where(column => column.IsIdentity && column.Type != PrimitiveTypeKind.Guid))
      {
        // Unconfigured names derive from the table in its schema: "HR.Blogs" gives
        // "HR"."Blogs_SEQ", and "dbo.Blogs" gives "Blogs_SEQ".
        string sequence = QuoteName(config.IdentitySequenceName ?? Qualify(op.Name, BareName(op.Name) + "_SEQ"));
        script.AddStatement("CREATE SEQUENCE " + sequence);
        // The trigger sets the column from NEXTVAL on every inserted row, replacing any value the
        // insert supplies; OR REPLACE overwrites an existing trigger of that name.
        script.AddStatement("CREATE OR REPLACE TRIGGER " + QuoteName(config.IdentityTriggerName ?? Qualify(op.Name, BareName(op.Name) + "_TRG"))
          + "\nBEFORE INSERT ON " + QuoteName(op.Name) + "\nFOR EACH ROW\nBEGIN\n  SELECT " + sequence + ".NEXTVAL INTO :NEW." + Quote(column.Name)
          + " FROM DUAL;\nEND;");
      }
    }

    /// <summary>
    /// The identity sequence is dropped when that is asked for, or, when it is not said, when the
    /// sequence is named.
    /// </summary>
    private void WriteDropTable(DropTableOperation op, SqlScript script)
    {
      OracleDropTableConfiguration config = DropTableConfigurationReader.ReadDropTableConfiguration(op);
      script.AddStatement("DROP TABLE " + QuoteName(op.Name));
      // An explicit true or false decides; when unset, the sequence is dropped only if
      // IdentitySequenceName is given. True with no name drops "<table>_SEQ" in the table's
      // schema.
      if (config.IdentitySequenceDroppingEnabled ?? config.IdentitySequenceName != null)
        script.AddStatement("DROP SEQUENCE " + QuoteName(config.IdentitySequenceName ?? Qualify(op.Name, BareName(op.Name) + "_SEQ")));
    }

    /// <summary>
    /// An index set is created (with its sub-index) before the CTXCAT index that uses it; naming an
    /// index set makes a CTXCAT index when no other Oracle Text type is given.
    /// </summary>
    private void WriteCreateIndex(CreateIndexOperation op, SqlScript script)
    {
      OracleCreateIndexConfiguration config = CreateIndexConfigurationReader.ReadCreateIndexConfiguration(op);
      bool hasIndexSet = !string.IsNullOrEmpty(config.CtxIndexSet);
      // None with index set "s1" gives CtxCat; an explicit type such as Context is kept even with
      // an index set.
      CtxIndexType ctxIndexType = config.CtxIndexType == CtxIndexType.None && hasIndexSet ? CtxIndexType.CtxCat : config.CtxIndexType;
      if (hasIndexSet)
      {
        CtxDdlBuilder createSet = new CtxDdlBuilder("CREATE_INDEX_SET");
        createSet.AddStringArgument(config.CtxIndexSet);
        script.AddStatement(createSet.ToString());
        // The sub-index is added only when both the index set and its columns are named.
        if (!string.IsNullOrEmpty(config.CtxIndexSetColumns))
        {
          CtxDdlBuilder addIndex = new CtxDdlBuilder("ADD_INDEX");
          addIndex.AddStringArgument(config.CtxIndexSet);
          addIndex.AddStringArgument(config.CtxIndexSetColumns);
          script.AddStatement(addIndex.ToString());
        }
      }

      var sql = new StringBuilder("CREATE ");
      if (op.IsUnique)
        sql.Append("UNIQUE ");
      if (config.IsBitmap)
        sql.Append("BITMAP ");
      // The index goes into the table's schema: table "HR.Blogs" and index "IX_T" give "HR"."IX_T"
      // ON "HR"."Blogs".
      sql.Append("INDEX ").Append(QuoteName(Qualify(op.Table, op.Name))).Append(" ON ").Append(QuoteName(op.Table));
      // A non-empty Expression replaces the quoted column list and is written as given.
      sql.Append(" (").Append(string.IsNullOrEmpty(config.Expression) ? QuoteColumns(op.Columns) : config.Expression).Append(")");
      if (ctxIndexType != CtxIndexType.None)
      {
        // The upper-cased enum name gives the type, so CtxCat becomes CTXSYS.CTXCAT.
        sql.Append(" INDEXTYPE IS CTXSYS.").Append(ctxIndexType.ToString().ToUpperInvariant());
        // Index set "s1" with CtxParameters "LEXER l1" gives "INDEX SET s1 LEXER l1"; quotes are
        // doubled because the text sits in a string literal, and no clause is written when the
        // text is empty.
        string parameters = ((hasIndexSet ? "INDEX SET " + config.CtxIndexSet + " " : "") + config.CtxParameters).Trim();
        if (parameters.Length > 0)
          sql.Append(" PARAMETERS ('").Append(parameters.Replace("'", "''")).Append("')");
      }
      // These options follow in fixed order: REVERSE, NOSORT, NOLOGGING, TABLESPACE.
      if (config.Reversed)
        sql.Append(" REVERSE");
      if (config.Unsorted)
        sql.Append(" NOSORT");
      if (config.Unlogged)
        sql.Append(" NOLOGGING");
      if (!string.IsNullOrEmpty(config.Tablespace))
        sql.Append(" TABLESPACE ").Append(config.Tablespace);
      script.AddStatement(sql.ToString());
    }

    private void WriteDropIndex(DropIndexOperation op, SqlScript script)
    {
      OracleDropIndexConfiguration config = DropIndexConfigurationReader.ReadDropIndexConfiguration(op);
      // The index is dropped first and its index set after, reversing the creation order in
      // WriteCreateIndex.
      script.AddStatement("DROP INDEX " + QuoteName(Qualify(op.Table, op.Name)) + (config.Force ? " FORCE" : ""));
      if (!string.IsNullOrEmpty(config.CtxIndexSet))
      {
        CtxDdlBuilder dropSet = new CtxDdlBuilder("DROP_INDEX_SET");
        dropSet.AddStringArgument(config.CtxIndexSet);
        script.AddStatement(dropSet.ToString());
      }
    }

    /// <summary>
    /// A row of the migrations history is inserted, or deleted when a migration is reverted. A
    /// binary value (the compressed model) is longer than an Oracle SQL literal may be, so a row
    /// that has one is inserted with empty BLOBs by a PL/SQL block that then appends the bytes in
    /// pieces.
    /// </summary>
    private static void WriteHistoryCommand(DbModificationCommandTree commandTree, SqlScript script)
    {
      // The target is cast to a scan of an entity set, whose schema and table name give the
      // history table.
      EntitySetBase entitySet = ((DbScanExpression)commandTree.Target.Expression).Target;
      string table = QuoteName(entitySet.Schema == null ? entitySet.Table : entitySet.Schema + "." + entitySet.Table);
      if (commandTree is DbDeleteCommandTree delete)
      {
        // The predicate goes through Condition, so only AND-ed equalities of columns and constants
        // are accepted.
        script.AddStatement("DELETE FROM " + table + " WHERE " + Condition(delete.Predicate));
        return;
      }
      if (!(commandTree is DbInsertCommandTree insert))
        throw new NotSupportedException(string.Format("The history command {0} is not supported by the Oracle migration SQL generator.", commandTree.GetType().Name));

      List<DbSetClause> clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
      // A set clause whose value is not a constant is written as NULL.
      List<object> values = clauses.Select(clause => clause.Value is DbConstantExpression constant ? constant.Value : null).ToList();
      // Binary values are inserted as EMPTY_BLOB() placeholders and filled afterwards; other
      // values become literals.
      string sql = "INSERT INTO " + table + " (" + string.Join(", ", clauses.Select(clause => Condition(clause.Property))) + ")\n  VALUES ("
        + string.Join(", ", values.Select(value => value == null ? "NULL" : value is byte[] ? "EMPTY_BLOB()" : Literal(value))) + ")";
      // Positions of binary values among the clauses; they also name the PL/SQL locals, so the
      // fourth clause uses value3.
      List<int> blobs = Enumerable.Range(0, values.Count).Where(i => values[i] is byte[]).ToList();
      if (blobs.Count == 0)
      {
        script.AddStatement(sql);
        return;
      }

      var block = new StringBuilder("DECLARE\n");
      foreach (int i in blobs)
        block.Append("  value").Append(i).Append(" BLOB;\n");
      // RETURNING puts each new BLOB's locator into its local, so the appends below write into the
      // inserted row.
      block.Append("BEGIN\n  ").Append(sql).Append("\n  RETURNING ").Append(string.Join(", ", blobs.Select(i => Condition(clauses[i].Property))))
        .Append(" INTO ").Append(string.Join(", ", blobs.Select(i => "value" + i))).Append(";\n");
      foreach (int i in blobs)
      {
        byte[] bytes = (byte[])values[i];
        // Pieces hold at most 2000 bytes, so each HEXTORAW literal has at most 4000 hex digits;
        // 4500 bytes give pieces of 2000, 2000 and 500. An empty array gets no append and stays an
        // empty BLOB.
        for (int offset = 0; offset < bytes.Length; offset += 2000)
        {
          byte[] piece = new byte[Math.Min(2000, bytes.Length - offset)];
          Array.Copy(bytes, offset, piece, 0, piece.Length);
          block.Append("  DBMS_LOB.WRITEAPPEND(value").Append(i).Append(", ").Append(piece.Length).Append(", ").Append(Literal(piece)).Append(");\n");
        }
      }
      script.AddStatement(block.Append("END;").ToString());
    }

    /// <summary>
    /// The conditions of the history commands: columns compared with values, joined by AND.
    /// </summary>
    private static string Condition(DbExpression expression)
    {
      switch (expression)
      {
        case DbAndExpression and:
          return Condition(and.Left) + " AND " + Condition(and.Right);
        case DbComparisonExpression comparison when comparison.ExpressionKind == DbExpressionKind.Equals:
          return Condition(comparison.Left) + " = " + Condition(comparison.Right);
        // Property expressions become quoted column names, which the insert also uses for its
        // column list.
        case DbPropertyExpression property:
          return Quote(property.Property.Name);
        case DbConstantExpression constant:
          return Literal(constant.Value);
        default:
          // Any other shape, including a comparison other than equality, throws.
          throw new NotSupportedException(string.Format("The history condition {0} is not supported by the Oracle migration SQL generator.", expression.ExpressionKind));
      }
    }

    private string ColumnDefinition(ColumnModel column)
    {
      // DefaultValueSql is written raw and takes precedence, then DefaultValue as a literal, then
      // SYS_GUID() for a Guid identity; at most one DEFAULT is written.
      var sql = new StringBuilder(Quote(column.Name)).Append(' ').Append(_manifest.GetColumnType(column));
      if (column.DefaultValueSql != null)
        sql.Append(" DEFAULT ").Append(column.DefaultValueSql);
      else if (column.DefaultValue != null)
        sql.Append(" DEFAULT ").Append(Literal(column.DefaultValue));
      else if (column.IsIdentity && column.Type == PrimitiveTypeKind.Guid)
        sql.Append(" DEFAULT SYS_GUID()");
      // Only an explicit false gives NOT NULL; true or unset gives NULL.
      sql.Append(column.IsNullable == false ? " NOT NULL" : " NULL");
      return sql.ToString();
    }

    private static string PrimaryKeyConstraint(AddPrimaryKeyOperation primaryKey)
    {
      return "CONSTRAINT " + Quote(primaryKey.Name) + " PRIMARY KEY (" + QuoteColumns(primaryKey.Columns) + ")";
    }

    internal static string Literal(object value)
    {
      // string, bool and DateTime are also IConvertible, so they must be matched before the
      // IConvertible case.
      switch (value)
      {
        case string text:
          return "'" + text.Replace("'", "''") + "'";
        case bool flag:
          // Booleans become 1 or 0, matching the NUMBER(1) type the manifest gives them.
          return flag ? "1" : "0";
        case DateTime time:
          // Both format strings carry seven fractional digits, matching the default TIMESTAMP(7).
          return "TO_TIMESTAMP('" + time.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture) + "', 'YYYY-MM-DD HH24:MI:SS.FF7')";
        case Guid guid:
          // ToByteArray stores the first three Guid fields little-endian, so the hex differs in
          // order from the Guid's text form.
          return Literal(guid.ToByteArray());
        case byte[] bytes:
          // BitConverter gives "0A-FF"; dropping the dashes leaves "0AFF".
          return "HEXTORAW('" + BitConverter.ToString(bytes).Replace("-", "") + "')";
        case IConvertible number:
          // Invariant culture makes the decimal separator a period on every machine.
          return number.ToString(CultureInfo.InvariantCulture);
        default:
          throw new NotSupportedException(string.Format("A default value of type {0} cannot be written as an Oracle literal.", value.GetType().Name));
      }
    }

    private static string Schema(string name)
    {
      // Splits at the first dot: "HR.Blogs" gives "HR", while "Blogs" and "dbo.Blogs" both give
      // null.
      int dot = name.IndexOf('.');
      string schema = dot < 0 ? null : name.Substring(0, dot);
      return schema == "dbo" ? null : schema;
    }

    private static string BareName(string name)
    {
      // With no dot IndexOf returns -1, so Substring(0) returns the whole name.
      return name.Substring(name.IndexOf('.') + 1);
    }

    /// <summary>
    /// Puts a name into the schema of the given table.
    /// </summary>
    private static string Qualify(string table, string name)
    {
      string schema = Schema(table);
      // Table "HR.Blogs" with name "X" gives "HR.X"; table "dbo.Blogs" gives plain "X".
      return schema == null ? name : schema + "." + name;
    }

    private static string QuoteName(string name)
    {
      string schema = Schema(name);
      // Only the first dot splits, so "HR.A.B" gives "HR"."A.B".
      return (schema == null ? "" : Quote(schema) + ".") + Quote(BareName(name));
    }

    private static string Quote(string identifier)
    {
      // Embedded double quotes are doubled, so a"b becomes "a""b".
      return "\"" + identifier.Replace("\"", "\"\"") + "\"";
    }

    private static string QuoteColumns(IEnumerable<string> columns)
    {
      return string.Join(", ", columns.Select(Quote));
    }
  }
}
