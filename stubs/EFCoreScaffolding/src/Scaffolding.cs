// Stand-in for the EF Core 1.x scaffolding types that a provider's database model factory fills:
// the database model, its tables, columns, keys and indexes, and the table selection.
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;

namespace Microsoft.EntityFrameworkCore.Migrations
{
	public enum ReferentialAction
	{
		NoAction,
		Restrict,
		Cascade,
		SetNull,
		SetDefault
	}
}

namespace Microsoft.EntityFrameworkCore.Scaffolding
{
	public interface IDatabaseModelFactory
	{
		DatabaseModel Create(string connectionString, TableSelectionSet tableSelectionSet);
	}

	/// <summary>
	/// The schemas and tables asked for; each remembers whether a table matched it.
	/// </summary>
	public class TableSelectionSet
	{
		public TableSelectionSet(IEnumerable<string> tables, IEnumerable<string> schemas)
		{
			Tables = tables.Select(text => new Selection(text)).ToList();
			Schemas = schemas.Select(text => new Selection(text)).ToList();
		}

		public IReadOnlyList<Selection> Schemas { get; private set; }

		public IReadOnlyList<Selection> Tables { get; private set; }

		public class Selection
		{
			public Selection(string text)
			{
				Text = text;
			}

			public string Text { get; private set; }

			public bool IsMatched { get; set; }
		}
	}
}

namespace Microsoft.EntityFrameworkCore.Scaffolding.Metadata
{
	public class DatabaseModel
	{
		public string DatabaseName { get; set; }

		public IList<TableModel> Tables { get; } = new List<TableModel>();
	}

	public class TableModel
	{
		public string Name { get; set; }

		public string SchemaName { get; set; }

		public IList<ColumnModel> Columns { get; } = new List<ColumnModel>();

		public IList<ForeignKeyModel> ForeignKeys { get; } = new List<ForeignKeyModel>();

		public IList<IndexModel> Indexes { get; } = new List<IndexModel>();
	}

	public class ColumnModel
	{
		public TableModel Table { get; set; }

		public string Name { get; set; }

		public int Ordinal { get; set; }

		public string DataType { get; set; }

		public bool IsNullable { get; set; }

		public string DefaultValue { get; set; }

		public int? MaxLength { get; set; }

		public int? Precision { get; set; }

		public int? Scale { get; set; }

		public int? PrimaryKeyOrdinal { get; set; }
	}

	public class ForeignKeyModel
	{
		public string Name { get; set; }

		public TableModel Table { get; set; }

		public TableModel PrincipalTable { get; set; }

		public ReferentialAction? OnDelete { get; set; }

		public IList<ForeignKeyColumnModel> Columns { get; } = new List<ForeignKeyColumnModel>();
	}

	public class ForeignKeyColumnModel
	{
		public ColumnModel Column { get; set; }

		public ColumnModel PrincipalColumn { get; set; }

		public int Ordinal { get; set; }
	}

	public class IndexModel
	{
		public string Name { get; set; }

		public TableModel Table { get; set; }

		public bool IsUnique { get; set; }

		public IList<IndexColumnModel> IndexColumns { get; } = new List<IndexColumnModel>();
	}

	public class IndexColumnModel
	{
		public ColumnModel Column { get; set; }

		public int Ordinal { get; set; }
	}
}
