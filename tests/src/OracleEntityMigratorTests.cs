/*
 * Runs the Oracle migration generator the way EF6 does. A small shop model with two code-based
 * migrations is scripted both through DbMigrator's scripting decorator and through the EF tooling
 * facade. History-table commands are also generated directly from command trees. Each migration
 * reports its target model as gzip-compressed EDMX in Base64, which EF writes into the history
 * rows, and one test decodes those rows to check that the model survives. The tooling script must
 * equal the migrator script once its statement delimiters are removed.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Devart.Data.Oracle.Entity;
using Devart.Data.Oracle.Entity.Migrations;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The generator as EF6 runs it: a shop's code-based migrations, scripted by EF's migrator and by
	/// its tools.
	/// </summary>
	public class OracleEntityMigratorTests
	{
		public class Order
		{
			public int Id { get; set; }

			public string Note { get; set; }
		}

		/// <summary>
		/// The attribute makes EF use the Oracle configuration for this context. The connection
		/// constructor passes true, so the context owns the given connection and disposes it.
		/// </summary>
		[DbConfigurationType(typeof(OracleEntityConfiguration))]
		public class ShopContext : DbContext
		{
			public ShopContext()
			{
			}

			public ShopContext(DbConnection connection)
				: base(connection, true)
			{
			}

			public DbSet<Order> Orders { get; set; }
		}

		public class ShopMigrations : DbMigrationsConfiguration<ShopContext>
		{
			public ShopMigrations()
			{
				// Registers the generator for the provider's invariant name and gives EF a target
				// database as a connection string plus provider name.
				SetSqlGenerator(OracleProviderServices.ProviderInvariantName, new OracleMigrationSqlGenerator());
				TargetDatabase = new DbConnectionInfo("Data Source=shop.db;User Id=SHOP", OracleProviderServices.ProviderInvariantName);
			}
		}

		/// <summary>
		/// Builds the model from Order alone for the Oracle12 manifest token; every call builds a
		/// new model.
		/// </summary>
		private static DbModel Model()
		{
			DbModelBuilder builder = new DbModelBuilder();
			builder.RegisterEntityType(typeof(Order));
			return builder.Build(new DbProviderInfo(OracleProviderServices.ProviderInvariantName, "Oracle12"));
		}

		/// <summary>
		/// Every migration targets the shop's model, compressed as the migration tools store it.
		/// </summary>
		public abstract class ShopMigration : DbMigration, IMigrationMetadata
		{
			public abstract string Id { get; }

			public string Source
			{
				get { return null; }
			}

			public string Target
			{
				get
				{
					using (MemoryStream stream = new MemoryStream())
					{
						using (GZipStream gzip = new GZipStream(stream, CompressionMode.Compress))
						using (XmlWriter writer = XmlWriter.Create(gzip))
							EdmxWriter.WriteEdmx(Model(), writer);
						// The gzip and XML writers are disposed before ToArray so that the
						// compressed data is complete; only then is the buffer Base64-encoded.
						return Convert.ToBase64String(stream.ToArray());
					}
				}
			}
		}

		public class CreateShop : ShopMigration
		{
			public override string Id
			{
				// EF orders migrations by id, so this prefix makes CreateShop run before
				// RenameNotes.
				get { return "202602010000000_CreateShop"; }
			}

			public override void Up()
			{
				// The column is created as Text and renamed to Note by the next migration, which
				// matches Order.Note. The options object adds TABLESPACE SHOP_DATA.
				CreateTable("dbo.Orders", c => new { Id = c.Int(nullable: false, identity: true), Text = c.String() }, new OracleCreateTableConfiguration { Tablespace = "SHOP_DATA" })
					.PrimaryKey(t => t.Id);
			}
		}

		public class RenameNotes : ShopMigration
		{
			public override string Id
			{
				get { return "202602020000000_RenameNotes"; }
			}

			public override void Up()
			{
				RenameColumn("dbo.Orders", "Text", "Note");
			}

			public override void Down()
			{
				RenameColumn("dbo.Orders", "Note", "Text");
			}
		}

		private static string MigratorScript(string sourceMigration, string targetMigration)
		{
			// With null source and target, the script runs from an empty database up to the latest
			// migration.
			return new MigratorScriptingDecorator(new DbMigrator(new ShopMigrations())).ScriptUpdate(sourceMigration, targetMigration);
		}

		[Fact]
		public void MigratorWritesTheHistoryTableAndEachRowWithTheWholeModel()
		{
			string script = MigratorScript(null, null);

			Assert.Contains("CREATE TABLE \"Orders\" (\n  \"Id\" NUMBER(10) NOT NULL,\n  \"Text\" NCLOB NULL,\n  CONSTRAINT \"PK_dbo.Orders\" PRIMARY KEY (\"Id\")\n)\nTABLESPACE SHOP_DATA", script);
			Assert.Contains("ALTER TABLE \"Orders\" RENAME COLUMN \"Text\" TO \"Note\"", script);
			Assert.Contains("CREATE TABLE \"__MigrationHistory\" (\n  \"MigrationId\" NVARCHAR2(150) NOT NULL,\n  \"ContextKey\" NVARCHAR2(300) NOT NULL,\n  \"Model\" BLOB NOT NULL,\n"
				+ "  \"ProductVersion\" NVARCHAR2(32) NOT NULL,\n  CONSTRAINT \"PK_dbo.__MigrationHistory\" PRIMARY KEY (\"MigrationId\", \"ContextKey\")\n)", script);
			// Each history insert writes EMPTY_BLOB(), takes the Model column back through
			// RETURNING into a BLOB variable, and fills it with hex WRITEAPPEND pieces. Group 1
			// captures the migration id and group 2 captures all the pieces.
			MatchCollection rows = Regex.Matches(script, "DECLARE\n  value2 BLOB;\nBEGIN\n  INSERT INTO \"__MigrationHistory\" \\(\"MigrationId\", \"ContextKey\", \"Model\", \"ProductVersion\"\\)\n"
				+ "  VALUES \\('(\\w+)', 'Tests.OracleEntityMigratorTests\\+ShopMigrations', EMPTY_BLOB\\(\\), '6.4.4'\\)\n  RETURNING \"Model\" INTO value2;\n"
				+ "((?:  DBMS_LOB.WRITEAPPEND\\(value2, \\d+, HEXTORAW\\('[0-9A-F]+'\\)\\);\n)+)END;");
			Assert.Equal(new[] { "202602010000000_CreateShop", "202602020000000_RenameNotes" }, rows.Cast<Match>().Select(row => row.Groups[1].Value));
			foreach (Match row in rows)
			{
				// Joining the pieces' hex and parsing two digits per byte gives back the
				// gzip-compressed model, which must decompress to EDMX containing Order.
				string hex = string.Concat(Regex.Matches(row.Groups[2].Value, "HEXTORAW\\('([0-9A-F]+)'\\)").Cast<Match>().Select(piece => piece.Groups[1].Value));
				byte[] model = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
				using (GZipStream gzip = new GZipStream(new MemoryStream(model), CompressionMode.Decompress))
					Assert.Contains("EntityType Name=\"Order\"", XDocument.Load(gzip).ToString());
			}
		}

		/// <summary>
		/// History commands as EF sends them, on the orders table: an insert with a value longer
		/// than one piece, and the delete sent when a migration is reverted.
		/// </summary>
		[Fact]
		public void HistoryRowsAreWrittenInPiecesAndDeletedByTheirKey()
		{
			DbExpressionBinding orders;
			// Turns off the initializer so that reading the context's metadata does not try to
			// create or migrate a database.
			Database.SetInitializer<ShopContext>(null);
			using (ShopContext context = new ShopContext(new Devart.Data.Oracle.OracleConnection("Data Source=shop.db;User Id=SHOP")))
				orders = ((IObjectContextAdapter)context).ObjectContext.MetadataWorkspace.GetItems<EntityContainer>(DataSpace.SSpace).Single()
					.GetEntitySetByName("Order", false).Scan().BindAs("row");
			// 4500 bytes is more than two 2000-byte pieces, so the value is written as 2000, 2000
			// and 500 bytes, each 2000-byte piece being 4000 hex digits.
			byte[] value = Enumerable.Range(0, 4500).Select(i => (byte)i).ToArray();
			var insert = new DbInsertCommandTree(new MetadataWorkspace(), DataSpace.SSpace, orders, new List<DbModificationClause>
			{
				DbExpressionBuilder.SetClause(orders.Variable.Property("Note"), DbExpression.FromString("it's")),
				DbExpressionBuilder.SetClause(orders.Variable.Property("Id"), DbExpression.FromBinary(value))
			}.AsReadOnly(), null);
			var delete = new DbDeleteCommandTree(new MetadataWorkspace(), DataSpace.SSpace, orders,
				orders.Variable.Property("Id").Equal(DbExpression.FromInt32(7)).And(orders.Variable.Property("Note").Equal(DbExpression.FromString("x"))));

			// A HistoryOperation carries EF's modification command trees. The insert with a binary
			// value becomes a PL/SQL block, and the delete becomes a plain statement with its
			// literals joined by AND.
			List<string> sql = new OracleMigrationSqlGenerator().Generate(new[] { new HistoryOperation(new List<DbModificationCommandTree> { insert, delete }) }, "Oracle12")
				.Select(statement => statement.Sql).ToList();

			string hex = BitConverter.ToString(value).Replace("-", "");
			Assert.Equal(new[]
			{
				"DECLARE\n  value1 BLOB;\nBEGIN\n  INSERT INTO \"Orders\" (\"Note\", \"Id\")\n  VALUES ('it''s', EMPTY_BLOB())\n  RETURNING \"Id\" INTO value1;\n"
					+ "  DBMS_LOB.WRITEAPPEND(value1, 2000, HEXTORAW('" + hex.Substring(0, 4000) + "'));\n"
					+ "  DBMS_LOB.WRITEAPPEND(value1, 2000, HEXTORAW('" + hex.Substring(4000, 4000) + "'));\n"
					+ "  DBMS_LOB.WRITEAPPEND(value1, 500, HEXTORAW('" + hex.Substring(8000) + "'));\nEND;",
				"DELETE FROM \"Orders\" WHERE \"Id\" = 7 AND \"Note\" = 'x'"
			}, sql);
		}

		[Fact]
		public void ToolsScriptEndsEveryStatementWithTheDelimiter()
		{
			string directory = AppDomain.CurrentDomain.BaseDirectory;
			// The facade loads the test assembly and its config file from the output directory and
			// scripts the same migrations that the migrator does.
			using (ToolingFacade tools = new ToolingFacade("Tests", "Tests", typeof(ShopMigrations).FullName, directory, Path.Combine(directory, "Tests.dll.config"), null, null))
			{
				string script = tools.ScriptUpdate(null, null, false);
				Assert.Contains("CONSTRAINT \"PK_dbo.Orders\" PRIMARY KEY (\"Id\")\n)\nTABLESPACE SHOP_DATA\n/\n", script);
				// Even PL/SQL blocks ending in END; get the "/" delimiter line.
				Assert.Contains("END;\n/\n", script);
				// Removing every delimiter must leave exactly the migrator's script, so the
				// delimiters are the only difference between the two outputs.
				Assert.Equal(MigratorScript(null, null), script.Replace("\n/\n", ""));
			}
		}
	}
}
