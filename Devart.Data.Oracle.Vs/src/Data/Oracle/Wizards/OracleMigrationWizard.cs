/*
 * Sets up the base migration wizard to move projects onto this provider from three source
 * providers. It maps each source kind to a display name, selects all three kinds by default,
 * supplies the wizard texts and the target namespace, and creates an OracleWizardPage for each
 * provider.
 */
using Devart.Common.Wizards;
using System.Collections;
using System.Windows.Forms;

namespace Devart.Data.Oracle.Wizards
{
  internal class OracleMigrationWizard : MigrationWizardBase
  {
    Hashtable providers;

    public OracleMigrationWizard(object applicationObject)
    {
      providerName = "dotConnect for Oracle";

      // The cast throws if the application object is not an EnvDTE._DTE.
      dj = (EnvDTE._DTE)applicationObject;
      providers = new Hashtable(3);
      providers.Add(WizardProviderKinds.MicrosoftOracleClient, "Microsoft Oracle Client");
      providers.Add(WizardProviderKinds.OracleOdpNet, "Oracle ODP.NET");
      providers.Add(WizardProviderKinds.OracleManagedOdpNet, "Oracle Managed ODP.NET");

      // Together these flags select every listed provider: 4 | 8 | 16 gives 28.
      CurrentProvider = WizardProviderKinds.MicrosoftOracleClient | WizardProviderKinds.OracleOdpNet | WizardProviderKinds.OracleManagedOdpNet;
    }

    public override Hashtable GetProviderNames()
    {
      // This returns the wizard's own table rather than a copy, so changes made by a caller affect
      // the wizard.
      return providers;
    }

    public override string GetWizardName()
    {
      return "dotConnect for Oracle Migration Wizard";
    }

    public override string GetWelcomeText()
    {
      return "Welcome to dotConnect for Oracle Migration Wizard";
    }

    public override string GetWelcomeMessage()
    {
      return "This wizard will help you to migrate your project to dotConnect for Oracle from Microsoft Oracle client, ODP.NET, and Managed ODP.NET providers.";
    }

    protected override string GetNamespaceName()
    {
      return "Devart.Data.Oracle";
    }

    protected override MigrationWizardPage CreatePage(WizardProviderKinds provider)
    {
      return new OracleWizardPage(provider);
    }
  }
}
