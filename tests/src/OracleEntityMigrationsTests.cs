/*
 * Checks the Oracle migration SQL generator by feeding it hand-built migration operations and
 * comparing the statements it returns, one string per statement. Generate is the shared entry
 * point: it runs the operations against the Oracle12 manifest and keeps only each statement's SQL,
 * so tests compare whole lists or index by position. BlogsTable builds one identity-keyed table
 * that is reused with different options objects, which is how table options are traced into CREATE
 * and DROP output. One test changes the provider's default tablespace, a static setting shared by
 * all tests, and restores it in finally. Another runs the generator in a separate application
 * domain so that script-mode output stays out of this domain.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Linq;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Migrations;
using Xunit;

namespace Tests
{
	public class OracleEntityMigrationsTests
	{
		/// <summary>
		/// Passes the operations to a new generator with the "Oracle12" manifest token and projects
		/// each returned statement to its SQL text. Order is preserved, so assertions can compare
		/// by position.
		/// </summary>
		private static List<string> Generate(params MigrationOperation[] operations)
		{
			return new OracleMigrationSqlGenerator().Generate(operations, "Oracle12").Select(statement => statement.Sql).ToList();
		}

		/// <summary>
		/// Builds "dbo.Blogs" with an identity Int32 key "Id", a 200-character "Title" and a named
		/// primary key. The options argument may be null, a configuration object or an anonymous
		/// object; it is handed to the operation's constructor as given.
		/// </summary>
		private static CreateTableOperation BlogsTable(object options)
		{
			var table = new CreateTableOperation("dbo.Blogs", options);
			table.Columns.Add(new ColumnModel(PrimitiveTypeKind.Int32) { Name = "Id", IsNullable = false, IsIdentity = true });
			// The default "it's" checks quote doubling: it is expected as 'it''s' in the CREATE
			// TABLE text.
			table.Columns.Add(new ColumnModel(PrimitiveTypeKind.String) { Name = "Title", MaxLength = 200, DefaultValue = "it's" });
			table.PrimaryKey = new AddPrimaryKeyOperation { Name = "PK_Blogs" };
			table.PrimaryKey.Columns.Add("Id");
			return table;
		}

		[Fact]
		public void CreatesTableWithIdentityAndForeignKey()
		{
			// The principal table keeps its "HR" schema in the output while "dbo" is dropped from
			// the dependent table, as the expected REFERENCES "HR"."Blogs" shows.
			var foreignKey = new AddForeignKeyOperation { Name = "FK_Posts_Blogs", DependentTable = "dbo.Posts", PrincipalTable = "HR.Blogs", CascadeDelete = true };
			foreignKey.DependentColumns.Add("BlogId");
			foreignKey.PrincipalColumns.Add("Id");

			// One identity table yields three statements: the table, a sequence named table +
			// "_SEQ", and a BEFORE INSERT trigger named table + "_TRG" that fills the key from
			// that sequence. The foreign key statement follows them.
			List<string> sql = Generate(BlogsTable(null), foreignKey);

			Assert.Equal(new[]
			{
				"CREATE TABLE \"Blogs\" (\n  \"Id\" NUMBER(10) NOT NULL,\n  \"Title\" NVARCHAR2(200) DEFAULT 'it''s' NULL,\n  CONSTRAINT \"PK_Blogs\" PRIMARY KEY (\"Id\")\n)",
				"CREATE SEQUENCE \"Blogs_SEQ\"",
				"CREATE OR REPLACE TRIGGER \"Blogs_TRG\"\nBEFORE INSERT ON \"Blogs\"\nFOR EACH ROW\nBEGIN\n  SELECT \"Blogs_SEQ\".NEXTVAL INTO :NEW.\"Id\" FROM DUAL;\nEND;",
				"ALTER TABLE \"Posts\" ADD CONSTRAINT \"FK_Posts_Blogs\" FOREIGN KEY (\"BlogId\") REFERENCES \"HR\".\"Blogs\" (\"Id\") ON DELETE CASCADE"
			}, sql);
		}

		[Fact]
		public void TableOptionsReachCreateAndDropTable()
		{
			// On create, the options name the sequence and trigger and add NOLOGGING and a
			// tablespace. On drop, the sequence is dropped when dropping is enabled, using the
			// default name Blogs_SEQ. It is also dropped when only a name is given (POST_SEQ). It
			// is not dropped when dropping is explicitly disabled, even if a name is set (Tags).
			List<string> sql = Generate(
				BlogsTable(new OracleCreateTableConfiguration { Tablespace = "USERS", Unlogged = true, IdentitySequenceName = "HR.BLOG_SEQ", IdentityTriggerName = "BLOG_TRG" }),
				new DropTableOperation("dbo.Blogs", new OracleDropTableConfiguration { IdentitySequenceDroppingEnabled = true }),
				new DropTableOperation("dbo.Posts", new OracleDropTableConfiguration { IdentitySequenceName = "POST_SEQ" }),
				new DropTableOperation("dbo.Tags", new OracleDropTableConfiguration { IdentitySequenceDroppingEnabled = false, IdentitySequenceName = "TAG_SEQ" }));

			// Unlogged comes out as NOLOGGING, and it is placed before the TABLESPACE clause; both
			// follow the closing parenthesis on their own lines.
			Assert.EndsWith("\n)\nNOLOGGING\nTABLESPACE USERS", sql[0]);
			// A schema-qualified sequence name keeps its schema, and each part is quoted
			// separately; the trigger body uses the same qualified name.
			Assert.Equal("CREATE SEQUENCE \"HR\".\"BLOG_SEQ\"", sql[1]);
			Assert.StartsWith("CREATE OR REPLACE TRIGGER \"BLOG_TRG\"", sql[2]);
			Assert.Contains("SELECT \"HR\".\"BLOG_SEQ\".NEXTVAL", sql[2]);
			// Three drops give five statements, because the Tags drop writes no sequence
			// statement.
			Assert.Equal(new[] { "DROP TABLE \"Blogs\"", "DROP SEQUENCE \"Blogs_SEQ\"", "DROP TABLE \"Posts\"", "DROP SEQUENCE \"POST_SEQ\"", "DROP TABLE \"Tags\"" }, sql.Skip(3));
		}

		[Fact]
		public void MissingTableOptionsKeepProviderDefaults()
		{
			// The default tablespace is a static provider setting that every test shares, so it is
			// reset in finally even when an assertion fails.
			ProviderSettings.GetProvider().DefaultTablespace = "DATA";
			try
			{
				// An anonymous options object without a Tablespace property falls back to the
				// default "DATA". One whose Tablespace is explicitly null writes no tablespace at
				// all.
				Assert.EndsWith("\n)\nTABLESPACE DATA", Generate(BlogsTable(new { Unlogged = false }))[0]);
				Assert.EndsWith("\n)", Generate(BlogsTable(new { Tablespace = (string)null }))[0]);
			}
			finally
			{
				ProviderSettings.GetProvider().DefaultTablespace = null;
			}
		}

		[Fact]
		public void IndexOptionsReachCreateAndDropIndex()
		{
			// A plain index on a schema-qualified table takes the table's "HR" schema for its own
			// name. BITMAP goes before INDEX, while REVERSE, NOSORT, NOLOGGING and TABLESPACE
			// follow the column list in that order.
			var plain = new CreateIndexOperation(new OracleCreateIndexConfiguration { IsBitmap = true, Reversed = true, Unsorted = true, Unlogged = true, Tablespace = "IDX" })
				{ Table = "HR.Posts", Name = "IX_Blog" };
			plain.Columns.Add("BlogId");
			// An Expression replaces the column list, and IsUnique adds UNIQUE.
			var expression = new CreateIndexOperation(new OracleCreateIndexConfiguration { Expression = "UPPER(\"Title\")" }) { Table = "dbo.Posts", Name = "IX_Title", IsUnique = true };
			expression.Columns.Add("Title");
			// These text-search options expand to three statements. First the index set is
			// created, then the listed columns are added to it, then a CTXCAT index is created
			// whose PARAMETERS string starts with INDEX SET S1 followed by the extra parameters.
			var text = new CreateIndexOperation(new OracleCreateIndexConfiguration { CtxIndexSet = "S1", CtxIndexSetColumns = "price", CtxParameters = "LEXER my_lexer" })
				{ Table = "dbo.Posts", Name = "IX_Body" };
			text.Columns.Add("Body");
			// CtxIndexType.Context on its own gives a CONTEXT index with no index-set calls and no
			// PARAMETERS clause.
			var context = new CreateIndexOperation(new OracleCreateIndexConfiguration { CtxIndexType = CtxIndexType.Context }) { Table = "dbo.Posts", Name = "IX_Doc" };
			context.Columns.Add("Doc");

			// Force appends FORCE, and naming an index set adds a DROP_INDEX_SET block after the
			// drop. A drop with no configuration keeps the table's schema on the index name.
			List<string> sql = Generate(plain, expression, text, context,
				new DropIndexOperation(new OracleDropIndexConfiguration { Force = true, CtxIndexSet = "S1" }) { Table = "dbo.Posts", Name = "IX_Body" },
				new DropIndexOperation { Table = "HR.Posts", Name = "IX_Blog" });

			Assert.Equal(new[]
			{
				"CREATE BITMAP INDEX \"HR\".\"IX_Blog\" ON \"HR\".\"Posts\" (\"BlogId\") REVERSE NOSORT NOLOGGING TABLESPACE IDX",
				"CREATE UNIQUE INDEX \"IX_Title\" ON \"Posts\" (UPPER(\"Title\"))",
				"BEGIN\n  CTX_DDL.CREATE_INDEX_SET('S1');\nEND;",
				"BEGIN\n  CTX_DDL.ADD_INDEX('S1', 'price');\nEND;",
				"CREATE INDEX \"IX_Body\" ON \"Posts\" (\"Body\") INDEXTYPE IS CTXSYS.CTXCAT PARAMETERS ('INDEX SET S1 LEXER my_lexer')",
				"CREATE INDEX \"IX_Doc\" ON \"Posts\" (\"Doc\") INDEXTYPE IS CTXSYS.CONTEXT",
				"DROP INDEX \"IX_Body\" FORCE",
				"BEGIN\n  CTX_DDL.DROP_INDEX_SET('S1');\nEND;",
				"DROP INDEX \"HR\".\"IX_Blog\""
			}, sql);
		}

		[Fact]
		public void WritesColumnKeyAndRenameOperations()
		{
			// Two key columns produce a comma-separated list in the order they were added.
			var addKey = new AddPrimaryKeyOperation { Table = "dbo.T", Name = "PK_T" };
			addKey.Columns.Add("A");
			addKey.Columns.Add("B");
			// Each operation maps to one statement, in order. A non-null Boolean defaulting to
			// true becomes NUMBER(1) DEFAULT 1 NOT NULL. A non-Unicode 4000-character string
			// becomes VARCHAR2 with its DefaultValueSql written unquoted. SqlOperation text passes
			// through unchanged.
			List<string> sql = Generate(
				new AddColumnOperation("dbo.T", new ColumnModel(PrimitiveTypeKind.Boolean) { Name = "Done", IsNullable = false, DefaultValue = true }),
				new AlterColumnOperation("dbo.T", new ColumnModel(PrimitiveTypeKind.String) { Name = "Note", IsUnicode = false, MaxLength = 4000, DefaultValueSql = "USER" }, false),
				new DropColumnOperation("dbo.T", "Old"),
				new RenameColumnOperation("dbo.T", "A", "B"),
				new RenameTableOperation("dbo.T", "U"),
				new RenameIndexOperation("dbo.T", "IX_A", "IX_B"),
				addKey,
				new DropPrimaryKeyOperation { Table = "dbo.T", Name = "PK_T" },
				new DropForeignKeyOperation { DependentTable = "dbo.T", Name = "FK_T" },
				new SqlOperation("UPDATE \"T\" SET \"Done\" = 1"));

			Assert.Equal(new[]
			{
				"ALTER TABLE \"T\" ADD (\"Done\" NUMBER(1) DEFAULT 1 NOT NULL)",
				"ALTER TABLE \"T\" MODIFY (\"Note\" VARCHAR2(4000) DEFAULT USER NULL)",
				"ALTER TABLE \"T\" DROP COLUMN \"Old\"",
				"ALTER TABLE \"T\" RENAME COLUMN \"A\" TO \"B\"",
				"ALTER TABLE \"T\" RENAME TO \"U\"",
				"ALTER INDEX \"IX_A\" RENAME TO \"IX_B\"",
				"ALTER TABLE \"T\" ADD CONSTRAINT \"PK_T\" PRIMARY KEY (\"A\", \"B\")",
				"ALTER TABLE \"T\" DROP CONSTRAINT \"PK_T\"",
				"ALTER TABLE \"T\" DROP CONSTRAINT \"FK_T\"",
				"UPDATE \"T\" SET \"Done\" = 1"
			}, sql);
		}

		/// <summary>
		/// These rows cover facet boundaries. Strings with IsUnicode null are treated as Unicode
		/// and stay NVARCHAR2 up to 2000, turning NCLOB at 2001. Non-Unicode at 4001 is CLOB, and
		/// fixed length gives CHAR. Binary with a length is RAW and without one is BLOB. Decimal
		/// with no precision defaults to NUMBER(18,2).
		/// </summary>
		[Theory]
		[InlineData(PrimitiveTypeKind.String, 2000, null, null, "NVARCHAR2(2000)")]
		[InlineData(PrimitiveTypeKind.String, 2001, null, null, "NCLOB")]
		[InlineData(PrimitiveTypeKind.String, 4001, false, null, "CLOB")]
		[InlineData(PrimitiveTypeKind.String, 10, false, true, "CHAR(10)")]
		[InlineData(PrimitiveTypeKind.Binary, 2000, null, null, "RAW(2000)")]
		[InlineData(PrimitiveTypeKind.Binary, null, null, null, "BLOB")]
		[InlineData(PrimitiveTypeKind.Decimal, null, null, null, "NUMBER(18,2)")]
		[InlineData(PrimitiveTypeKind.DateTimeOffset, null, null, null, "TIMESTAMP(7) WITH TIME ZONE")]
		public void ManifestGivesColumnTypeFromFacets(PrimitiveTypeKind type, int? maxLength, bool? unicode, bool? fixedLength, string expected)
		{
			var column = new ColumnModel(type) { Name = "C", MaxLength = maxLength, IsUnicode = unicode, IsFixedLength = fixedLength };
			Assert.Equal(expected, new OracleProviderManifest("Oracle12").GetColumnType(column));
		}

		[Fact]
		public void UnsupportedOperationsAndTypesFailClearly()
		{
			// An operation with no mapping throws NotSupportedException whose message names the
			// operation type. An unsupported column type throws naming that type, and so does a
			// literal of an unsupported type such as TimeSpan.
			var error = Assert.Throws<NotSupportedException>(() => Generate(new MoveTableOperation("dbo.T", "HR")));
			Assert.Contains("MoveTableOperation", error.Message);
			var table = new CreateTableOperation("T");
			table.Columns.Add(new ColumnModel(PrimitiveTypeKind.Geography) { Name = "Where" });
			Assert.Contains("Geography", Assert.Throws<NotSupportedException>(() => Generate(table)).Message);
			Assert.Throws<NotSupportedException>(() => OracleSqlWriter.Literal(TimeSpan.Zero));
		}

		[Fact]
		public void ScriptModeEndsStatementsWithDelimiterAndHeadsBatchAfterPause()
		{
			// Running in its own domain and unloading it in finally keeps script mode out of this
			// domain. The check after finally confirms that a plain Generate here still has no
			// delimiter.
			AppDomain tools = AppDomain.CreateDomain("MigrationsToolingFacadeTest", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				tools.DoCallBack(ScriptUpdateRunner.Run);
				var first = (string[])tools.GetData("first");
				// In script mode the first statement of a batch gets a header line with the
				// manifest token and a time. Every statement then ends with a newline, a "/" line
				// and another newline.
				Assert.StartsWith("-- Migration script for Oracle12, generated ", first[0]);
				Assert.EndsWith("\nDROP TABLE \"A\"\n/\n", first[0]);
				Assert.Equal("DROP TABLE \"B\"\n/\n", first[1]);
				// The generator was built with a start time nine seconds in the past. Its first
				// batch gets the header, and the batch generated right after it does not.
				Assert.Equal(new[] { "DROP TABLE \"C\"\n/\n" }, tools.GetData("second"));
			}
			finally
			{
				AppDomain.Unload(tools);
			}
			Assert.Equal("DROP TABLE \"C\"", Generate(new DropTableOperation("C"))[0]);
		}

		/// <summary>
		/// Named as the EF tools' script runner, whose name in the stack marks script output; run in
		/// an application domain named as the one the EF tools create.
		/// </summary>
		private static class ScriptUpdateRunner
		{
			public static void Run()
			{
				var generator = new OracleMigrationStatementGenerator(DateTime.UtcNow.AddSeconds(-9));
				AppDomain.CurrentDomain.SetData("first", Statements(generator, new DropTableOperation("A"), new DropTableOperation("B")));
				AppDomain.CurrentDomain.SetData("second", Statements(generator, new DropTableOperation("C")));
			}

			/// <summary>
			/// Calls GenerateStatements with an explicit manifest so that both batches share one
			/// generator instance and its start time.
			/// </summary>
			private static string[] Statements(OracleMigrationStatementGenerator generator, params MigrationOperation[] operations)
			{
				return generator.GenerateStatements(operations, new OracleProviderManifest("Oracle12")).Select(statement => statement.Sql).ToArray();
			}
		}
	}
}
