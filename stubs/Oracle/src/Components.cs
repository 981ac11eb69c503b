// Stand-in for the provider's Oracle components that design-time code names: the data set
// component, the data adapter, and the provider factory that EF reaches through a connection.
using System.Data;
using System.Data.Common;

namespace Devart.Data.Oracle
{
	/// <summary>
	/// A plain toolbox item: the IDE's own DataSet item is not part of the IDE stand-in.
	/// </summary>
	[System.ComponentModel.ToolboxItem(true)]
	public class OracleDataSet : DataSet
	{
	}

	public class OracleDataAdapter : DbDataAdapter
	{
		public OracleDataAdapter(string selectCommandText, OracleConnection connection)
		{
			SelectCommand = new OracleCommand(selectCommandText, connection);
		}
	}

	public sealed class OracleProviderFactory : DbProviderFactory
	{
		public static readonly OracleProviderFactory Instance = new OracleProviderFactory();

		public override DbConnection CreateConnection()
		{
			return new OracleConnection();
		}
	}
}
