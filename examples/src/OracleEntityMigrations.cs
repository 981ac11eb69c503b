using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Infrastructure;
using System.IO;
using System.IO.Compression;
using System.Xml;
using Devart.Data.Oracle.Entity;
using Devart.Data.Oracle.Entity.Migrations;

namespace Examples
{
	/// <summary>
	/// The EF6 host's part: migrate [--script] runs the blog migrations through EF6's
	/// migrator and prints the script it makes; with --script, the script EF's tools make
	/// (ToolingFacade.ScriptUpdate, what Update-Database -Script runs).
	/// </summary>
	internal static class OracleEntityMigrations
	{
		private const string ConnectionString = "Data Source=blogs.db;User Id=HR";

		public static void Migrate(string[] args)
		{
			if (args.Length > 0 && args[0] == "--script")
			{
				string directory = AppDomain.CurrentDomain.BaseDirectory;
				using (ToolingFacade facade = new ToolingFacade("Examples", "Examples", typeof(BlogMigrations).FullName, directory,
					Path.Combine(directory, "Examples.exe.config"), null, new DbConnectionInfo(ConnectionString, OracleProviderServices.ProviderInvariantName)))
					Console.Write(facade.ScriptUpdate(null, null, false));
			}
			else
				Console.Write(new MigratorScriptingDecorator(new DbMigrator(new BlogMigrations())).ScriptUpdate(null, null));
		}

		public class Blog
		{
			public int Id { get; set; }

			public string Title { get; set; }

			public decimal? Rating { get; set; }
		}

		public class Post
		{
			public int Id { get; set; }

			public int BlogId { get; set; }

			public string Body { get; set; }
		}

		/// <summary>
		/// The blogs' context after both migrations: the second one drops the posts.
		/// </summary>
		[DbConfigurationType(typeof(OracleEntityConfiguration))]
		public class BlogContext : DbContext
		{
			public DbSet<Blog> Blogs { get; set; }

			protected override void OnModelCreating(DbModelBuilder modelBuilder)
			{
				Configure(modelBuilder, typeof(Blog));
			}

			internal static void Configure(DbModelBuilder modelBuilder, params Type[] entities)
			{
				foreach (Type entity in entities)
					modelBuilder.RegisterEntityType(entity);
				modelBuilder.Entity<Blog>().Property(blog => blog.Title).IsRequired().HasMaxLength(200);
			}

			/// <summary>
			/// The model as the migration tools store it in each migration: the EDMX, compressed.
			/// </summary>
			internal static string CompressedModel(params Type[] entities)
			{
				DbModelBuilder modelBuilder = new DbModelBuilder();
				Configure(modelBuilder, entities);
				DbModel model = modelBuilder.Build(new DbProviderInfo(OracleProviderServices.ProviderInvariantName, "Oracle12"));
				using (MemoryStream stream = new MemoryStream())
				{
					using (GZipStream gzip = new GZipStream(stream, CompressionMode.Compress))
					using (XmlWriter writer = XmlWriter.Create(gzip))
						EdmxWriter.WriteEdmx(model, writer);
					return Convert.ToBase64String(stream.ToArray());
				}
			}
		}

		/// <summary>
		/// The migrations' configuration: Oracle SQL from this provider's generator.
		/// </summary>
		public class BlogMigrations : DbMigrationsConfiguration<BlogContext>
		{
			public BlogMigrations()
			{
				SetSqlGenerator(OracleProviderServices.ProviderInvariantName, new OracleMigrationSqlGenerator());
				TargetDatabase = new DbConnectionInfo(ConnectionString, OracleProviderServices.ProviderInvariantName);
			}
		}

		/// <summary>
		/// Blogs and posts, with the table and index options as anonymous arguments.
		/// </summary>
		public class CreateBlogs : DbMigration, IMigrationMetadata
		{
			public override void Up()
			{
				CreateTable("dbo.Blogs", c => new
				{
					Id = c.Int(nullable: false, identity: true),
					Title = c.String(nullable: false, maxLength: 200, defaultValue: "untitled"),
					Rating = c.Decimal(precision: 5, scale: 2)
				}, new OracleCreateTableConfiguration { Tablespace = "USERS", Unlogged = true, IdentitySequenceName = "BLOG_IDS" })
					.PrimaryKey(t => t.Id);
				CreateTable("dbo.Posts", c => new
				{
					Id = c.Int(nullable: false, identity: true),
					BlogId = c.Int(nullable: false),
					Body = c.String()
				})
					.PrimaryKey(t => t.Id)
					.ForeignKey("dbo.Blogs", t => t.BlogId, cascadeDelete: true);
				CreateIndex("dbo.Posts", "BlogId", name: "IX_Posts_BlogId", anonymousArguments: new OracleCreateIndexConfiguration { IsBitmap = true, Reversed = true });
				CreateIndex("dbo.Blogs", "Title", name: "IX_Blogs_Title", anonymousArguments: new OracleCreateIndexConfiguration { CtxIndexSet = "BLOG_SET", CtxIndexSetColumns = "Rating" });
			}

			string IMigrationMetadata.Id
			{
				get { return "202601010000000_CreateBlogs"; }
			}

			string IMigrationMetadata.Source
			{
				get { return null; }
			}

			string IMigrationMetadata.Target
			{
				get { return BlogContext.CompressedModel(typeof(Blog), typeof(Post)); }
			}
		}

		/// <summary>
		/// Drops the title index with its index set, and the posts with their identity sequence.
		/// </summary>
		public class DropPosts : DbMigration, IMigrationMetadata
		{
			public override void Up()
			{
				DropIndex("dbo.Blogs", "IX_Blogs_Title", new OracleDropIndexConfiguration { CtxIndexSet = "BLOG_SET", Force = true });
				DropForeignKey("dbo.Posts", "BlogId", "dbo.Blogs");
				DropTable("dbo.Posts", new OracleDropTableConfiguration { IdentitySequenceDroppingEnabled = true });
			}

			string IMigrationMetadata.Id
			{
				get { return "202601020000000_DropPosts"; }
			}

			string IMigrationMetadata.Source
			{
				get { return null; }
			}

			string IMigrationMetadata.Target
			{
				get { return BlogContext.CompressedModel(typeof(Blog)); }
			}
		}
	}
}
