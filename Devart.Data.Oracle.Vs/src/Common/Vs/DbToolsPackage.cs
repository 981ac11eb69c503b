/*
 * Registers a data provider's menu commands with Visual Studio and routes each one to the matching
 * DbToolsAddin method on the object returned by GetAddin. Initialize builds the commands and sets
 * their visibility from the add-in's hooks, registry state and installed tools. It then subscribes
 * an AddinEvents object to shell broadcast messages, and Dispose drops that subscription with the
 * saved cookie. HookBuildEvents runs the add-in's first-load work and attaches a build-begin
 * handler. The package also reports its name, description and ID to the IDE through
 * IVsInstalledProduct.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

using Microsoft.Win32;

using VSLangProj;
using VsWebSite;

using Devart.Data.Design;
using Devart.Common;
using Devart.Common.Design;
using Devart.Data.Linq.Vs;
using Devart.Common.Addin;

namespace Devart.Common.Vs
{
  internal abstract class DbToolsPackage : Package, IVsInstalledProduct
  {
    private const string HelpFilesComponent = "helpfiles";

    #region Class members

    /// <summary>
    /// Subscription cookie from AdviseBroadcastMessages, which Dispose needs to unsubscribe.
    /// </summary>
    private uint cookie;
    private IVsShell shell;
    /// <summary>
    /// Kept in a field so the build events object stays referenced while the handler is attached.
    /// </summary>
    private BuildEvents buildEvents;
    #endregion

    #region Abstract members

    protected abstract Guid GetCommandSetGuid();
    protected abstract string GetProductName();
    protected abstract string GetProductDescription();
    protected abstract string GetProductId();
    /// <summary>
    /// Called for every command and visibility check; returns the add-in that does the work.
    /// </summary>
    protected abstract DbToolsAddin GetAddin();

    // Used for Inno setup helpfiles selection check
    protected abstract string GetProductShortName();
    protected abstract string GetShortVersion();
    protected abstract string GetEditionName();

    #endregion

    #region Package Members

    public DbToolsPackage()
      : base()
    {
    }

    protected override void Initialize()
    {
      base.Initialize();

      // Without the menu command service no commands are registered, but the broadcast
      // subscription below still happens.
      OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
      if (mcs != null)
      {
        MenuCommand mc = new MenuCommand(new EventHandler(OnDocumentationClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.DocumentationCommand));
        // The documentation command shows unless the installer recorded the help files as
        // deselected.
        mc.Visible = IsHelpFilesSelected();
        mcs.AddCommand(mc);
        mc = new MenuCommand(new EventHandler(OnToolWindowClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.ToolWindowCommand));
        // The tool window command follows the add-in's documentation visibility hook.
        mc.Visible = GetAddin().IsDocumentationVisible();
        mcs.AddCommand(mc);
        mc = new MenuCommand(new EventHandler(OnDataSetWizardClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.DataSetWizardCommand));
        mc.Visible = GetAddin().IsDataSetWizardVisible();
        mcs.AddCommand(mc);
        mc = new MenuCommand(new EventHandler(OnMigrationWizardClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.MigrationWizardCommand));
        mc.Visible = GetAddin().IsMigrationWizardVisible();
        mcs.AddCommand(mc);
        mc = new MenuCommand(new EventHandler(OnUpgradeWizardClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.UpgradeWizardCommand));
        mc.Visible = GetAddin().IsUpgradeVisible();
        mcs.AddCommand(mc);
        mc = new MenuCommand(new EventHandler(OnLinqUpgradeClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.LinqUpgradeCommand));
        mc.Visible = GetAddin().IsLinqUpgradeVisible();
        mcs.AddCommand(mc);
        mc = new MenuCommand(new EventHandler(OnDbMonitorClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.DbMonitorCommand));
        // The monitor's open and download commands exclude each other: open shows only when the
        // monitor is installed, download only when it is not, and both hide when the add-in turns
        // the monitor off.
        if (!GetAddin().IsDbMonitorVisible() || !Devart.Common.Design.DbMonitorDesigner.IsDbMonitorInstalled())
          mc.Visible = false;
        mcs.AddCommand(mc);
        // The license, website, support and settings commands keep their default visibility.
        mc = new MenuCommand(new EventHandler(OnLicenseClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.LicenseCommand));
        mcs.AddCommand(mc);
        mc = new MenuCommand(new EventHandler(OnWebsiteClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.WebsiteCommand));
        mcs.AddCommand(mc);
        mc = new MenuCommand(new EventHandler(OnDbMonitorDownloadClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.DbMonitorDownloadCommand));
        if (!GetAddin().IsDbMonitorVisible() || Devart.Common.Design.DbMonitorDesigner.IsDbMonitorInstalled())
          mc.Visible = false;
        mcs.AddCommand(mc);
        mc = new MenuCommand(new EventHandler(OnDownloadToolsClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.DownloadToolsCommand));
        // Hidden under the same checks that suppress the add-in's download dialog: tools disabled
        // for this IDE, or the helper's condition returning true.
        if (!this.GetAddin().GetDbToolsHelper().EnableInCurrentVs || DownloadDialog.GetCondition(this.GetAddin().GetDbToolsHelper().DbToolsCondition))
          mc.Visible = false;
        mcs.AddCommand(mc);
        mc = new MenuCommand(new EventHandler(OnSupportClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.SupportCommand));
        mcs.AddCommand(mc);
        mc = new MenuCommand(new EventHandler(OnSettingsClick), new CommandID(GetCommandSetGuid(), (int)AddinCommandIds.SettingsCommand));
        mcs.AddCommand(mc);
      }

      shell = GetService(typeof(IVsShell)) as IVsShell;
      if (shell != null)
      {
        // AddinEvents is given this package and receives shell broadcasts; the cookie is released
        // in Dispose.
        shell.AdviseBroadcastMessages((IVsBroadcastMessageEvents)new AddinEvents(this), out cookie);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (shell != null)
      {
        // Unsubscribes before base disposal; clearing shell makes a second Dispose skip this step.
        shell.UnadviseBroadcastMessages(cookie);
        shell = null;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Runs OnLoad before MarkFirstLoadDone, which is the order the add-in's first-load key
    /// requires.
    /// </summary>
    internal void HookBuildEvents()
    {
      IUIService uiService = (IUIService)GetService(typeof(IUIService));
      GetAddin().OnLoad(uiService);
      GetAddin().MarkFirstLoadDone();
      buildEvents = GetAddin().GetDte().Events.BuildEvents;
      // If no handler is returned, no build hook is added.
      _dispBuildEvents_OnBuildBeginEventHandler handler = LinqBuildHandler.GetBuildHandler(GetAddin().GetDte());
      if (handler != null)
        buildEvents.OnBuildBegin += handler;
    }

    protected void OnDocumentationClick(object sender, EventArgs e)
    {
      GetAddin().ShowHelp();
    }

    protected void OnToolWindowClick(object sender, EventArgs e)
    {
      GetAddin().ShowToolWindow();
    }

    protected void OnDataSetWizardClick(object sender, EventArgs e)
    {
      GetAddin().LaunchDataSetWizard();
    }

    protected void OnMigrationWizardClick(object sender, EventArgs e)
    {
      GetAddin().LaunchMigrationWizard();
    }

    protected void OnUpgradeWizardClick(object sender, EventArgs e)
    {
      GetAddin().LaunchUpgradeWizard();
    }

    protected void OnLinqUpgradeClick(object sender, EventArgs e)
    {
      GetAddin().LaunchLinqUpgradeWizard();
    }

    protected void OnDbMonitorClick(object sender, EventArgs e)
    {
      GetAddin().OpenDbMonitor();
    }

    protected void OnLicenseClick(object sender, EventArgs e)
    {
      GetAddin().ActivateLicense();
    }

    protected void OnWebsiteClick(object sender, EventArgs e)
    {
      GetAddin().OpenWebsite();
    }

    protected void OnDbMonitorDownloadClick(object sender, EventArgs e)
    {
      GetAddin().DownloadDbMonitor();
    }

    protected void OnDownloadToolsClick(object sender, EventArgs e)
    {
      GetAddin().DownloadDbTools();
    }

    protected void OnSupportClick(object sender, EventArgs e)
    {
      GetAddin().OpenFeedbackPage();
    }

    protected void OnSettingsClick(object sender, EventArgs e)
    {
      GetAddin().ShowSettingsDialog();
    }

    /// <summary>
    /// Reads the installer's uninstall entry named "&lt;short name&gt; &lt;version&gt;
    /// &lt;edition&gt;_is1" and returns false only when its comma-separated deselected list
    /// contains "helpfiles" in any case; e.g. "samples,HelpFiles" gives false, while a missing key,
    /// an empty value or any exception gives true.
    /// </summary>
    protected bool IsHelpFilesSelected()
    {
      bool res = true;
      string regKey = string.Format(@"{0} {1} {2}_is1", GetProductShortName(), GetShortVersion(), GetEditionName());
      string innoSetupValueName = "Inno Setup: Deselected Components";
      try
      {
        using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0}", regKey)))
          if (key != null)
          {
            string deselectedComponents = key.GetValue(innoSetupValueName) as string;
            if (!string.IsNullOrEmpty(deselectedComponents))
            {
              string[] components = deselectedComponents.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
              foreach (string component in components)
                if (component.Equals(HelpFilesComponent, StringComparison.CurrentCultureIgnoreCase))
                {
                  res = false;
                  break;
                }
            }
          }
      }
      catch {}
      return res;
    }

    #endregion

    #region IVsInstalledProduct

    /// <summary>
    /// Each IVsInstalledProduct member returns 0 for success; the text values come from the
    /// abstract product members.
    /// </summary>
    public int IdBmpSplash(out uint pIdBmp)
    {
      pIdBmp = 101;
      return 0;
    }

    public int IdIcoLogoForAboutbox(out uint pIdIco)
    {
      pIdIco = 101;
      return 0;
    }

    public int OfficialName(out string pbstrName)
    {
      pbstrName = this.GetProductName();
      return 0;
    }

    public int ProductDetails(out string pbstrProductDetails)
    {
      pbstrProductDetails = GetProductDescription();
      return 0;
    }

    public int ProductID(out string pbstrPID)
    {
      pbstrPID = GetProductId();
      return 0;
    }
    #endregion
  }
}
