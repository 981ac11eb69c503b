// Stand-ins for subsystems of the product that no part of this repository holds: the DataSet
// wizard, the upgrade wizard, the LINQ upgrade wizard and the licence dialog. Each only says that
// it was started and for which project; the licence dialog always refuses. Devart.Data.Oracle.Vs
// compiles this file, since their signatures name its own types.
using System.ComponentModel.Design;
using System.Windows.Forms;
using Devart.Data.Design;

namespace Devart.Common.Design
{
  internal static class DataSetWizardLauncherService
  {
    public static void ActivateDataSetWizard(IDesignerHost host, IIdeProject project, VsIde ide, string projectName, object dataSet, object connection, string helperService)
    {
      MessageBox.Show("The DataSet wizard was started for project " + projectName + ".", "DataSet Wizard");
    }
  }

  internal static class UpgWizardLauncherService
  {
    public static void ActivateUpgradeWizard(EnvDTE._DTE dte, IDesignerHost host, IIdeProject project, string projectName)
    {
      MessageBox.Show("The upgrade wizard was started for project " + projectName + ".", "Upgrade Wizard");
    }
  }

  internal static class LinqUpgWizardLauncherService
  {
    public static void ActivateLinqUpgradeWizard(EnvDTE._DTE dte, IDesignerHost host, IIdeProject project, string projectName)
    {
      MessageBox.Show("The LINQ upgrade wizard was started for project " + projectName + ".", "LINQ Upgrade Wizard");
    }
  }

  internal static class OracleLicenseDialogLauncherService
  {
    public static bool ActivateLicenseDialog(EnvDTE._DTE dte)
    {
      MessageBox.Show("The license could not be activated.", "License", MessageBoxButtons.OK, MessageBoxIcon.Error);
      return false;
    }
  }
}
