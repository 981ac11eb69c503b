/*
 * Supplies the provider-specific tables for a migration page: a fixed target namespace, plus type
 * and member renames chosen by which source providers are set in ProviderFlags. A launcher shows
 * the migration wizard modally. The flags are tested bit by bit, so when several source providers
 * are set, every matching block adds its renames.
 */
using System.ComponentModel.Design;
using Devart.Common.Design;
using Devart.Common.Wizards;

namespace Devart.Data.Oracle.Wizards
{
  /// <summary>
  /// Converts code written for Microsoft's Oracle client, ODP.NET or managed ODP.NET to this
  /// provider: the namespace, and the type and member names that differ.
  /// </summary>
  internal class OracleWizardPage : MigrationWizardPage
  {
    public OracleWizardPage(WizardProviderKinds provider)
      : base(provider)
    {
    }

    protected override string GetNamespaceReplacement()
    {
      return "Devart.Data.Oracle";
    }

    protected override void InitializeTypeNames()
    {
      // OracleClientFactory appears in both blocks with the same target, so with both Microsoft
      // and ODP.NET flags set the result is the same whichever block writes it.
      if ((ProviderFlags & WizardProviderKinds.MicrosoftOracleClient) != 0)
      {
        TypeNames["OracleType"] = "OracleDbType";
        TypeNames["OracleClientFactory"] = "OracleProviderFactory";
      }
      if ((ProviderFlags & (WizardProviderKinds.OracleOdpNet | WizardProviderKinds.OracleManagedOdpNet)) != 0)
      {
        TypeNames["OracleRefCursor"] = "OracleCursor";
        TypeNames["OracleClientFactory"] = "OracleProviderFactory";
      }
    }

    protected override void InitializeMemberNames()
    {
      if ((ProviderFlags & WizardProviderKinds.MicrosoftOracleClient) != 0)
      {
        MemberNames["DateTime"] = "Date";
        MemberNames["Int32"] = "Integer";
        MemberNames["Float"] = "Double";
        MemberNames["LongVarChar"] = "Long";
        MemberNames["Timestamp"] = "TimeStamp";
        MemberNames["TimestampWithTZ"] = "TimeStampTZ";
        MemberNames["TimestampLocal"] = "TimeStampLTZ";
        MemberNames["IntervalDayToSecond"] = "IntervalDS";
        MemberNames["IntervalYearToMonth"] = "IntervalYM";
      }
      // Example: with only OracleOdpNet set, the first block is skipped, so an Int64 member
      // becomes Number and no DateTime entry is added.
      if ((ProviderFlags & (WizardProviderKinds.OracleOdpNet | WizardProviderKinds.OracleManagedOdpNet)) != 0)
      {
        MemberNames["Varchar2"] = "VarChar";
        MemberNames["NVarchar2"] = "NVarChar";
        MemberNames["Decimal"] = "Number";
        MemberNames["Int16"] = "Integer";
        // Int32 is also mapped by the Microsoft block, to the same Integer, so setting both flags
        // gives no conflicting entries.
        MemberNames["Int32"] = "Integer";
        MemberNames["Int64"] = "Number";
        MemberNames["Single"] = "Double";
        MemberNames["BinaryDouble"] = "Double";
        MemberNames["BinaryFloat"] = "Double";
        MemberNames["RefCursor"] = "Cursor";
        MemberNames["XmlType"] = "Xml";
      }
    }
  }

  internal static class OracleMigrWizardLauncherService
  {
    public static void ActivateMigrationWizard(EnvDTE._DTE dte, IDesignerHost host, IIdeProject project, string projectName)
    {
      // The using block disposes the wizard once the modal dialog closes, whatever result it
      // returns.
      using (OracleMigrationWizard wizard = new OracleMigrationWizard(dte))
        wizard.ShowDialog();
    }
  }
}
