// Stand-in for the provider's EF6 services (its runtime EF6 assembly is not in this repository):
// what EF6's migrator needs beyond the SQL generator. The model work is handed on to EF's own SQL
// Server provider, and every database is reported as not existing yet, so no server is reached.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.SqlServer;

namespace Devart.Data.Oracle.Entity
{
	public class OracleProviderServices : DbProviderServices
	{
		public const string ProviderInvariantName = "Devart.Data.Oracle";

		public static readonly OracleProviderServices Instance = new OracleProviderServices();

		/// <summary>
		/// The server is not asked for its version: the token names the Oracle version the
		/// migration SQL is written for.
		/// </summary>
		protected override string GetDbProviderManifestToken(DbConnection connection)
		{
			return "Oracle12";
		}

		protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
		{
			return SqlProviderServices.Instance.GetProviderManifest("2008");
		}

		/// <summary>
		/// Turning command trees into Oracle SQL is the runtime provider's work, not this stand-in's:
		/// its commands carry no text. The migrator only takes the trees of the commands it traces,
		/// and runs none of them.
		/// </summary>
		protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
		{
			return new OracleCommandDefinition();
		}

		private class OracleCommandDefinition : DbCommandDefinition
		{
			public override DbCommand CreateCommand()
			{
				return new OracleCommand();
			}
		}

		protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, System.Data.Entity.Core.Metadata.Edm.StoreItemCollection storeItemCollection)
		{
			return false;
		}
	}

	/// <summary>
	/// Registers the Oracle client and these services with EF: name it on a context with
	/// DbConfigurationType, or as the codeConfigurationType of the entityFramework section.
	/// </summary>
	public class OracleEntityConfiguration : DbConfiguration
	{
		public OracleEntityConfiguration()
		{
			SetProviderFactory(OracleProviderServices.ProviderInvariantName, OracleProviderFactory.Instance);
			SetProviderServices(OracleProviderServices.ProviderInvariantName, OracleProviderServices.Instance);
		}
	}
}
