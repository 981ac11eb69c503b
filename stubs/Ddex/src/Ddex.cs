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

	public class DataConnectionUIControl : UserControl
	{
	}

	public class DataConnectionProperties
	{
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

	public class AdoDotNetConnectionProperties : DataConnectionProperties
	{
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
