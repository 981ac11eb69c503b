/*
 * Supplies the Oracle values for the database-tools offer through one shared instance. It reports
 * the tools as available in every IDE and the developer-edition sentence as included. It names the
 * machine key whose presence means the tools are installed and the per-user value that turns the
 * offer off.
 */
using Devart.Common.Addin;

namespace Devart.Data.Oracle.Addin
{
  internal class OracleDbToolsProviderHelper : DbToolsProviderHelper
  {
    /// <summary>
    /// The only instance; the constructor is private.
    /// </summary>
    public static readonly OracleDbToolsProviderHelper Instance = new OracleDbToolsProviderHelper();

    private OracleDbToolsProviderHelper()
    {
    }

    public override bool EnableInCurrentVs
    {
      get { return true; }
    }

    public override string DbToolsCondition
    {
      // Opened under the local machine hive; if the key exists, the tools count as installed.
      get { return @"SOFTWARE\Devart\DbTools\Oracle"; }
    }

    public override string DownloadDbToolsUrl
    {
      get { return "http://www.vendor.example/dbtools/oracle/download.html"; }
    }

    public override string DbToolsDescription
    {
      get { return "Database tools for Oracle add schema comparison, query building and data editing to the IDE."; }
    }

    public override string ProviderFullDescription
    {
      get { return "Oracle data provider"; }
    }

    public override string DbToolsDontShowKey
    {
      // Also used with "Shown" appended as the name of the last-shown time.
      get { return "DbToolsOracleDontShow"; }
    }

    public override string DbToolsHelpUrl
    {
      get { return "http://www.vendor.example/dbtools/oracle/"; }
    }

    public override bool ProviderHasDeveloperEdition
    {
      // True makes the offer text end with the developer-edition sentence.
      get { return true; }
    }
  }
}
