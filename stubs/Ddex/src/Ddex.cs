// Stand-in for the IDE's data designer extensibility (DDEX) framework: the base types a data
// provider's schema browser support derives from, and the connection the browser hands its
// object enumerator (a locked provider object, opened through the connection support).
using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.VisualStudio.Data
{
	/// <summary>
	/// Rows the schema browser reads: one item per column.
	/// </summary>
	public abstract class DataReader : IDisposable
	{
		public abstract bool Read();

		public abstract int ItemCount { get; }

		public abstract string GetItemName(int index);

		public abstract object GetItem(int index);

		public object GetItem(string name)
		{
			for (int i = 0; i < ItemCount; i++)
				if (GetItemName(i) == name)
					return GetItem(i);
			throw new ArgumentException("No item named " + name + ".");
		}

		public virtual void Dispose()
		{
		}
	}

	public abstract class DataObjectEnumerator
	{
		public DataConnection Connection { get; set; }

		public abstract DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions, string sort, object[] parameters);
	}

	/// <summary>
	/// A connection of the schema browser: its provider object is used by one caller at a time.
	/// </summary>
	public class DataConnection
	{
		public DataConnection(DataConnectionSupport connectionSupport)
		{
			ConnectionSupport = connectionSupport;
		}

		public DataConnectionSupport ConnectionSupport { get; private set; }

		public object GetLockedProviderObject()
		{
			Monitor.Enter(ConnectionSupport);
			return ConnectionSupport.ProviderObject;
		}

		public void UnlockProviderObject()
		{
			Monitor.Exit(ConnectionSupport);
		}
	}

	public abstract class DataConnectionSupport
	{
		public abstract object ProviderObject { get; }

		public abstract string ConnectionString { get; set; }

		public abstract bool Open(bool doPromptCheck);
	}

	/// <summary>
	/// The provider's part of the Add Connection dialog: the IDE hands it the connection properties,
	/// then asks it to show them; the control writes what is typed back into them.
	/// </summary>
	public class DataConnectionUIControl : UserControl
	{
		public DataConnectionProperties ConnectionProperties { get; private set; }

		public virtual void Initialize(DataConnectionProperties connectionProperties)
		{
			ConnectionProperties = connectionProperties;
		}

		public virtual void LoadProperties()
		{
		}
	}

	/// <summary>
	/// A connection's properties by name; the whole connection string is parsed into them and made
	/// from them.
	/// </summary>
	public abstract class DataConnectionProperties
	{
		public abstract object this[string propertyName] { get; set; }

		public abstract void Parse(string connectionString);

		public abstract string ToFullString();
	}
}

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
	public class AdoDotNetProviderObjectFactory
	{
		public virtual object CreateObject(Type objType)
		{
			return null;
		}
	}

	/// <summary>
	/// The connection support of an ADO.NET provider: its provider object is the provider's
	/// connection.
	/// </summary>
	public class AdoDotNetConnectionSupport : DataConnectionSupport
	{
		private readonly DbConnection connection;

		public AdoDotNetConnectionSupport(DbConnection connection)
		{
			this.connection = connection;
		}

		public override object ProviderObject
		{
			get { return connection; }
		}

		public override string ConnectionString
		{
			get { return connection.ConnectionString; }
			set { connection.ConnectionString = value; }
		}

		public override bool Open(bool doPromptCheck)
		{
			connection.Open();
			return true;
		}
	}

	/// <summary>
	/// The connection properties of an ADO.NET provider, kept by its connection string builder.
	/// </summary>
	public class AdoDotNetConnectionProperties : DataConnectionProperties
	{
		public AdoDotNetConnectionProperties(DbConnectionStringBuilder connectionStringBuilder)
		{
			ConnectionStringBuilder = connectionStringBuilder;
		}

		public DbConnectionStringBuilder ConnectionStringBuilder { get; private set; }

		public override object this[string propertyName]
		{
			get
			{
				object value;
				return ConnectionStringBuilder.TryGetValue(propertyName, out value) ? value : null;
			}
			set
			{
				if (value == null || value as string == "")
					ConnectionStringBuilder.Remove(propertyName);
				else
					ConnectionStringBuilder[propertyName] = value;
			}
		}

		public override void Parse(string connectionString)
		{
			ConnectionStringBuilder.ConnectionString = connectionString;
		}

		public override string ToFullString()
		{
			return ConnectionStringBuilder.ConnectionString;
		}
	}

	public class AdoDotNetDataTableReader : DataReader
	{
		private readonly DataTable table;
		private int row = -1;

		public AdoDotNetDataTableReader(DataTable table)
		{
			this.table = table;
		}

		public override bool Read()
		{
			return ++row < table.Rows.Count;
		}

		public override int ItemCount
		{
			get { return table.Columns.Count; }
		}

		public override string GetItemName(int index)
		{
			return table.Columns[index].ColumnName;
		}

		public override object GetItem(int index)
		{
			return table.Rows[row][index];
		}
	}
}
