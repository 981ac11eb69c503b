using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Threading;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Migrations;

namespace Examples
{
	/// <summary>
	/// 7.1 and 7.2, the EF6 host's part: migrate [--tablespace TS] [--unlogged] [--bitmap]
	/// [--reverse] [--index-set SET] [--sequence NAME] [--drop-sequence true|false] [--script]
	/// [--pause SECONDS] builds a migration through EF6's operation classes, with the options as
	/// anonymous arguments, and prints its statements; then, after the pause, the drops.
	/// </summary>
	internal static class Part007
	{
		public static void Migrate(string[] args)
		{
			var options = new Dictionary<string, string>();
			for (int i = 0; i < args.Length; i++)
				options[args[i]] = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "true";
			Func<string, string> option = name => options.TryGetValue(name, out string value) ? value : null;

			var blogs = new CreateTableOperation("dbo.Blogs", new OracleCreateTableConfiguration
			{
				Tablespace = option("--tablespace"),
				Unlogged = option("--unlogged") != null,
				IdentitySequenceName = option("--sequence")
			});
			blogs.Columns.Add(new ColumnModel(PrimitiveTypeKind.Int32) { Name = "Id", IsNullable = false, IsIdentity = true });
			blogs.Columns.Add(new ColumnModel(PrimitiveTypeKind.String) { Name = "Title", MaxLength = 200, IsNullable = false, DefaultValue = "untitled" });
			blogs.Columns.Add(new ColumnModel(PrimitiveTypeKind.Decimal) { Name = "Rating", Precision = 5, Scale = 2 });
			blogs.PrimaryKey = new AddPrimaryKeyOperation { Name = "PK_Blogs" };
			blogs.PrimaryKey.Columns.Add("Id");

			var posts = new CreateTableOperation("dbo.Posts");
			posts.Columns.Add(new ColumnModel(PrimitiveTypeKind.Guid) { Name = "Id", IsNullable = false, IsIdentity = true });
			posts.Columns.Add(new ColumnModel(PrimitiveTypeKind.Int32) { Name = "BlogId", IsNullable = false });
			posts.Columns.Add(new ColumnModel(PrimitiveTypeKind.String) { Name = "Body" });
			posts.PrimaryKey = new AddPrimaryKeyOperation { Name = "PK_Posts" };
			posts.PrimaryKey.Columns.Add("Id");

			var foreignKey = new AddForeignKeyOperation { Name = "FK_Posts_Blogs", DependentTable = "dbo.Posts", PrincipalTable = "dbo.Blogs", CascadeDelete = true };
			foreignKey.DependentColumns.Add("BlogId");
			foreignKey.PrincipalColumns.Add("Id");

			var blogIndex = new CreateIndexOperation(new OracleCreateIndexConfiguration
			{
				IsBitmap = option("--bitmap") != null,
				Reversed = option("--reverse") != null
			}) { Table = "dbo.Posts", Name = "IX_Posts_BlogId" };
			blogIndex.Columns.Add("BlogId");

			string indexSet = option("--index-set") ?? "BLOG_SET";
			var titleIndex = new CreateIndexOperation(new OracleCreateIndexConfiguration { CtxIndexSet = indexSet, CtxIndexSetColumns = "Rating" })
				{ Table = "dbo.Blogs", Name = "IX_Blogs_Title" };
			titleIndex.Columns.Add("Title");

			bool? dropSequence = option("--drop-sequence") == null ? (bool?)null : bool.Parse(option("--drop-sequence"));
			var drops = new MigrationOperation[]
			{
				new DropIndexOperation(new OracleDropIndexConfiguration { CtxIndexSet = indexSet, Force = true }) { Table = "dbo.Blogs", Name = "IX_Blogs_Title" },
				new DropIndexOperation { Table = "dbo.Posts", Name = "IX_Posts_BlogId" },
				new DropForeignKeyOperation { Name = "FK_Posts_Blogs", DependentTable = "dbo.Posts" },
				new DropTableOperation("dbo.Posts"),
				new DropTableOperation("dbo.Blogs", new OracleDropTableConfiguration { IdentitySequenceDroppingEnabled = dropSequence, IdentitySequenceName = option("--sequence") })
			};

			RuntimeEnvironment.DesignTime = option("--script") != null;
			var runner = new ScriptUpdateRunner(new OracleMigrationSqlGenerator());
			runner.Print(new MigrationOperation[] { blogs, posts, foreignKey, blogIndex, titleIndex });
			Thread.Sleep(TimeSpan.FromSeconds(double.Parse(option("--pause") ?? "0")));
			runner.Print(drops);
		}

		/// <summary>
		/// Plays the EF tools' script runner, whose name in the stack tells the generator that a
		/// script is being written.
		/// </summary>
		private class ScriptUpdateRunner
		{
			private readonly MigrationSqlGenerator generator;

			public ScriptUpdateRunner(MigrationSqlGenerator generator)
			{
				this.generator = generator;
			}

			public void Print(IEnumerable<MigrationOperation> operations)
			{
				foreach (MigrationStatement statement in generator.Generate(operations, "Oracle12"))
					Console.WriteLine(statement.Sql);
			}
		}
	}
}
