/*
 * Supplies the provider-specific parts of the base add-in: the provider's details and Toolbox
 * component list, the migration, package and objects wizards, the license and settings dialogs,
 * and custom Toolbox items for data links and data sets. The details returned by GetProviderInfo
 * drive the base class's help, web, registry and Toolbox code. Each wizard launcher finds the
 * current project, warns when none is selected and shows any exception's message.
 */
using System;
using System.Windows.Forms;
using EnvDTE;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using Microsoft.Win32;
using System.Drawing.Design;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

using Devart.Common;
using Devart.Common.Addin;
using Devart.Data.Design;
using Devart.Data.Oracle.Design;
using Devart.Data.Oracle.Wizards;
using Devart.Common.Wizards;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Addin
{
  /// <summary>
  /// Oracle data provider add-in
  /// </summary>
  internal class OracleAddin : DbToolsAddin
  {
    #region Class members

    public OracleAddin(_DTE applicationObject)
      : base(applicationObject)
    {
    }

    /// <summary>
    /// Called from the base constructor, so it reads no instance state.
    /// </summary>
    internal override AddinInfo GetProviderInfo()
    {
      // The local is never constructed, so AddinInfo must be a struct, and every field must be
      // assigned below before it can be returned; any new AddinInfo field has to be set here too.
      AddinInfo attributes;

      attributes.FeedbackUrl = String.Format("http://vendor.example/dotconnect/oracle/feedback.html?pn=dotConnect+for+Oracle&pv={0}&pe=Professional&pt=yes&pp=FW2.0&s=2", "9.6.540.0");
      attributes.DocumentationName = "Oracle";
      attributes.SupportUrl = "Oracle";
      attributes.LicenseName = "9.6.540.0";
      attributes.DocumentationTitle = "dotConnect for Oracle Documentation";
      attributes.ProviderName = "dotConnect for Oracle";
      // Under this path the base class keeps per-version first-load flags in the current-user hive
      // and reads the DataSet wizard helper value from the local-machine hive.
      attributes.RegistryPath = @"Software\Devart\dotConnect\Oracle";

      string assemblyName = "Devart.Data.Oracle";
      attributes.Publisher = "O&racle";
      attributes.ToolboxCategory = "Oracle Data";
      // Each entry is "Type, Assembly" and is parsed by the base class's AddToolboxItems; types
      // whose assembly cannot be loaded are skipped.
      attributes.ToolboxItemTypes = new String[]
        {
          "Devart.Data.Oracle.OracleConnection, " + assemblyName,
          "Devart.Data.Oracle.OracleCommand, " + assemblyName,
          "Devart.Data.Oracle.OracleDataAdapter, " + assemblyName,
          "Devart.Data.Oracle.OracleCommandBuilder, " + assemblyName,
          "Devart.Data.Oracle.OracleScript, " + assemblyName,
          "Devart.Data.Oracle.OracleDataTable, " + assemblyName,
          "Devart.Data.Oracle.OracleDataSet, " + assemblyName,
          "Devart.Data.Oracle.OraclePackage, " + assemblyName,
          "Devart.Data.Oracle.OracleLoader, " + assemblyName,
          "Devart.Data.Oracle.OracleAlerter, " + assemblyName,
          "Devart.Data.Oracle.OraclePipe, " + assemblyName,
          "Devart.Data.Oracle.OracleTrace, " + assemblyName,
          "Devart.Data.Oracle.OracleQueue, " + assemblyName,
          "Devart.Data.Oracle.OracleQueueTable, " + assemblyName,
          "Devart.Data.Oracle.OracleQueueAdmin, " + assemblyName,
          "Devart.Data.Oracle.OracleMonitor, " + assemblyName,
          "Devart.Data.Oracle.Web.OracleDataSource, Devart.Data.Oracle.Web",
          "Devart.Data.Linq.Web.DbLinqDataSource, Devart.Data.Linq.Web",
          "Devart.Data.Linq.Monitoring.LinqMonitor, Devart.Data.Linq",
          "Devart.Data.DataLink, Devart.Data"
        };

      return attributes;
    }

    internal override void LaunchMigrationWizard()
    {
      try
      {
        IDesignerHost host;
        IIdeProject currentProject;
    
        string projectName;
    
        VsIdeProject.GetCurrentProject(dte, out host, out currentProject, out projectName);
        if (currentProject == null)
        {
          MessageBox.Show("Unable to start wizard. No project selected.", GetProviderInfo().ProviderName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation); 
          return;
        }
    
        // Unlike the package and objects wizards, the migration wizard also receives the IDE
        // automation object.
        OracleMigrWizardLauncherService.ActivateMigrationWizard(dte, host, currentProject, projectName);
      }
      catch(Exception E) 
      { 
        MessageBox.Show(E.Message, GetProviderInfo().ProviderName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }
    }

    internal void LaunchPackageWizard()
    { 
      try
      {
        IDesignerHost host;
        IIdeProject currentProject;
        string projectName;
   
        VsIdeProject.GetCurrentProject(dte, out host, out currentProject, out projectName);
        if (currentProject == null)
        {
          MessageBox.Show("Unable to start wizard. No project selected.", GetProviderInfo().ProviderName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation); 
          return;
        }
    
        OraclePackWizardLauncherService.ActivatePackageWizard(host, currentProject, projectName);
      }
      catch(Exception E) 
      { 
        MessageBox.Show(E.Message, GetProviderInfo().ProviderName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }
    }

    internal void LaunchObjectsWizard()
    {
      try
      {
        IDesignerHost host;
        IIdeProject currentProject;
        string projectName;
   
        VsIdeProject.GetCurrentProject(dte, out host, out currentProject, out projectName);
        if (currentProject == null)
        {
          MessageBox.Show("Unable to start wizard. No project selected.", GetProviderInfo().ProviderName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation); 
          return;
        }
    
        OracleObjectsWizardLauncherService.ActivateObjectsWizard(host, currentProject, projectName);
      }
      catch(Exception E) 
      { 
        MessageBox.Show(E.Message, GetProviderInfo().ProviderName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }
    }

    /// <summary>
    /// ShowSettingsDialog shows this form modally.
    /// </summary>
    protected override Form CreateSettingsForm()
    {
      FrmAbout f = new FrmAbout();
      f.SetVS(VsIde.Create(dte));
      return f;
    }

    /// <summary>
    /// Repeats the base default of true.
    /// </summary>
    internal override bool IsMigrationWizardVisible()
    {
      return true;
    }

    protected override ToolboxItem CreateToolboxItem(Type itemType, Type componentType)
    {
      // DataLink components get their own item type, whatever item class their attribute names.
      if (componentType == typeof(DataLink))
        return new DataLinkToolboxItem();

      // Matched by full name because the designer type is not referenced directly; its constructor
      // is given the provider's data set type.
      if (itemType.FullName == "Microsoft.VSDesigner.Data.VS.DataSetToolboxItem")
      {
        Type t = itemType;
        object[] p = new object[1] { typeof(OracleDataSet) };
        return (ToolboxItem)Activator.CreateInstance(t, p);
      }

      return base.CreateToolboxItem (itemType, componentType);
    }

    internal override void ActivateLicense()
    {
      ShowLicenseDialog();
    }

    private void ShowLicenseDialog()
    {
      OracleLicenseDialogLauncherService.ActivateLicenseDialog(dte);
    }

    /// <summary>
    /// Returns the shared Instance each time, so the base class's repeated calls all see the same
    /// helper.
    /// </summary>
    public override DbToolsProviderHelper GetDbToolsHelper()
    {
      return OracleDbToolsProviderHelper.Instance;
    }

    #endregion
  }
}
