/*
 * Provides the shared behavior behind a data provider's Visual Studio menu commands: opening help,
 * wizards, web pages, the tool window and settings, and placing the provider's components in the
 * Toolbox. Provider details come from GetProviderInfo, which the constructor calls once and
 * stores. Provider-specific dialogs, wizards and helper objects come from the abstract members a
 * subclass implements. OnLoad must run before MarkFirstLoadDone: OnLoad fills the Toolbox on the
 * first load for a given IDE version and keeps the registry key open in a static field, and
 * MarkFirstLoadDone records that load and closes the key. The wizard launchers share one pattern:
 * find the current project, warn if none is selected, and report any exception in a message box.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Help = Microsoft.VisualStudio.VSHelp.Help;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

using Devart.Common.Design;
using Devart.Common.Wizards;
using Devart.Data.Design;

namespace Devart.Common.Addin
{
  /// <summary>
  /// Base add-in of a data provider.
  /// </summary>
  internal abstract class DbToolsAddin
  {
    #region Class members

    /// <summary>
    /// Registry value name prefix; the IDE version is appended, so each Visual Studio version
    /// tracks its own first load.
    /// </summary>
    private const string FirstLoadValueName = "FirstLoad";
    private const string ToolboxErrorMessage = "Failed to add data provider components to toolbox.\nUse 'Customize Toolbox...' dialog to add them manually.";
    private const string WarningCaption = "Warning";

    /// <summary>
    /// Provider details fetched once in the constructor and read by the help, website, wizard and
    /// toolbox code.
    /// </summary>
    private AddinInfo info;
    protected EnvDTE._DTE dte;
    /// <summary>
    /// Static; holds the current-user key opened by OnLoad on a first load until MarkFirstLoadDone
    /// writes to it and closes it, and is null otherwise.
    /// </summary>
    private static RegistryKey firstLoadKey;

    #endregion

    #region Abstract members

    public abstract DbToolsProviderHelper GetDbToolsHelper();
    internal abstract void ActivateLicense();
    internal abstract void LaunchMigrationWizard();
    internal abstract AddinInfo GetProviderInfo();
    protected abstract Form CreateSettingsForm();

    #endregion

    public DbToolsAddin(EnvDTE._DTE applicationObject)
    {
      dte = applicationObject;
      // GetProviderInfo is virtual and runs here before any derived constructor body, so overrides
      // must not depend on state set in the subclass constructor.
      info = GetProviderInfo();
    }

    /// <summary>
    /// Chooses a help route by the installed help system; every path that cannot reach local help
    /// falls back to opening the online documentation through the shell.
    /// </summary>
    internal virtual void ShowHelp()
    {
      VsHelpMode helpMode = DesignHelpers.GetHelpMode();
      Help help = null;
      string onlineUrl = string.Format("http://www.vendor.example/dotconnect/{0}/docs/", info.DocumentationName);

      switch (helpMode)
      {
        case VsHelpMode.Help2:
        case VsHelpMode.HelpViewer10:
          // For the two older help systems the IDE's "Help" automation object is used; if it is
          // unavailable, the online docs open instead.
          help = dte.GetObject("Help") as Help;
          if (help != null)
          {
            // Help Viewer 1.0 takes an F1-style keyword query, whereas Help 2 opens the provider's
            // overview topic directly.
            if (helpMode == VsHelpMode.HelpViewer10)
            {
              help.DisplayTopicFromURL(string.Format("ms-xhelp:///?method=f1&query=devart.dotconnect.{0}&product=vs&productversion=100&locale=en-us", info.DocumentationName));
              return;
            }
            help.DisplayTopicFromURL(string.Format("ms-help://Devart.Data.{0}/dc{0}/Overview.html", info.DocumentationName));
            return;
          }
          Process.Start(onlineUrl);
          return;

        case VsHelpMode.HelpViewer20:
        case VsHelpMode.HelpViewer21:
        case VsHelpMode.HelpViewer22:
        case VsHelpMode.HelpViewer23:
        {
          int catalogVersion;
          string viewerVersion;
          // Maps the viewer mode to a catalog number and a registry subkey version; for example
          // HelpViewer21 yields catalog "VisualStudio12" and subkey v2.1, and HelpViewer23 falls
          // to the default v2.3 values.
          switch (helpMode)
          {
            case VsHelpMode.HelpViewer20:
              catalogVersion = 11;
              viewerVersion = "v2.0";
              break;
            case VsHelpMode.HelpViewer21:
              catalogVersion = 12;
              viewerVersion = "v2.1";
              break;
            case VsHelpMode.HelpViewer22:
              catalogVersion = 14;
              viewerVersion = "v2.2";
              break;
            default:
              catalogVersion = 15;
              viewerVersion = "v2.3";
              break;
          }

          string arguments = string.Format("/catalogName VisualStudio{0} /helpQuery method=f1&query=devart.dotconnect.{1}&locale=en-us", catalogVersion, info.DocumentationName);
          // AppRoot under this HKLM key gives the viewer folder; a missing key, an empty value, a
          // missing HlpViewer.exe or uninstalled provider help all lead to the online docs.
          RegistryKey helpKey = Registry.LocalMachine.OpenSubKey(string.Format(@"SOFTWARE\Microsoft\Help\{0}", viewerVersion));
          if (helpKey != null)
          {
            string viewerPath = (string)helpKey.GetValue("AppRoot");
            helpKey.Close();
            if (!string.IsNullOrEmpty(viewerPath))
            {
              viewerPath = Path.Combine(viewerPath, "HlpViewer.exe");
              if (File.Exists(viewerPath) && DesignHelpers.IsHelpInstalled(helpMode, info.ProviderName, info.DocumentationTitle))
              {
                Process.Start(viewerPath, arguments);
                return;
              }
            }
          }
          Process.Start(onlineUrl);
          return;
        }

        default:
          Process.Start(onlineUrl);
          return;
      }
    }

    /// <summary>
    /// Looks up a tool window frame by its fixed GUID through the shell service and shows it; if no
    /// frame is returned, nothing happens.
    /// </summary>
    internal void ShowToolWindow()
    {
      IComServiceProvider serviceProvider = dte as IComServiceProvider;
      Guid uiShellGuid = typeof(IVsUIShell).GUID;
      IVsUIShell uiShell = (IVsUIShell)serviceProvider.QueryService(ref uiShellGuid, ref uiShellGuid);
      IVsWindowFrame window;
      Guid toolWindowGuid = new Guid("74628d84-f8f6-41ba-aef2-7aeea57b3267");
      uiShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFrameOnly, ref toolWindowGuid, out window);
      if (window != null)
        window.Show();
    }

    internal void LaunchDataSetWizard()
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

        string helperService;
        // The helper service name is optional: a missing key or value leaves it null, and it is
        // passed to the wizard as is.
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(info.RegistryPath))
        {
          helperService = key == null ? null : (string)key.GetValue("DswHelperServiceNET2", null);
        }
        DataSetWizardLauncherService.ActivateDataSetWizard(host, currentProject, new VsIde(dte), projectName, null, null, helperService);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, GetProviderInfo().ProviderName, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    internal void OpenDbMonitor()
    {
      if (DbMonitorDesigner.IsDbMonitorInstalled())
        Process.Start(DbMonitorDesigner.MonitorLocation);
    }

    internal void OpenWebsite()
    {
      // Launches the browser registered for HTML files by appending the URL to that command line;
      // without the key, the URL is handed to the shell instead.
      RegistryKey browserKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\htmlfile\shell\open\command");
      string command = "http://www.vendor.example";
      if (browserKey != null)
      {
        command = (string)browserKey.GetValue("") + " " + command;
        browserKey.Close();
        WebLauncher.Execute(command, WebLauncher.BrowserMode.CommandLine, true, 0);
        return;
      }
      Process.Start(command);
    }

    internal void DownloadDbMonitor()
    {
      Process.Start("http://www.vendor.example/dbmonitor/dbMon3.exe");
    }

    internal void OpenFeedbackPage()
    {
      RegistryKey browserKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\htmlfile\shell\open\command");
      string command = info.FeedbackUrl;
      if (browserKey != null)
      {
        command = (string)browserKey.GetValue("") + " " + command;
        browserKey.Close();
        WebLauncher.Execute(command, WebLauncher.BrowserMode.CommandLine, true, 0);
        return;
      }
      Process.Start(command);
    }

    internal void DownloadDbTools()
    {
      Process.Start(GetDbToolsHelper().DownloadDbToolsUrl);
    }

    internal void ShowSettingsDialog()
    {
      Form form = CreateSettingsForm();
      if (form != null)
        form.ShowDialog();
    }

    /// <summary>
    /// Offers the download dialog only in a supported IDE in design mode, and not when the command
    /// line contains "Embedding".
    /// </summary>
    protected virtual void CheckDownloadDialog(IUIService uiService)
    {
      if (!GetDbToolsHelper().EnableInCurrentVs)
        return;

      if (DatabaseTools.GetIsSupportedStudio() && dte.Mode == EnvDTE.vsIDEMode.vsIDEModeDesign && !dte.CommandLineArguments.Contains("Embedding"))
      {
        DownloadDialog dialog = new DownloadDialog(GetDbToolsHelper().DownloadDbToolsUrl, GetDbToolsHelper().DbToolsDescription, GetDbToolsHelper().ProviderFullDescription,
          GetDbToolsHelper().DbToolsDontShowKey + "AddIn", GetDbToolsHelper().DbToolsCondition, GetDbToolsHelper().DbToolsHelpUrl, dte, GetDbToolsHelper().ProviderHasDeveloperEdition);
        // The dialog is skipped when the user suppressed it, when the helper's condition check
        // returns true, or when the reminder is not yet due.
        if (!dialog.IsSuppressed() && !DownloadDialog.GetCondition(GetDbToolsHelper().DbToolsCondition) && dialog.IsReminderDue())
          dialog.ShowDialog(uiService.GetDialogOwnerWindow());
      }
    }

    internal void OnLoad(IUIService uiService)
    {
      Utils.DesignMode = true;
      // CreateSubKey opens or creates the key, so it is not null here; a missing value reads as
      // "1", so a load with no recorded flag counts as a first load.
      RegistryKey key = Registry.CurrentUser.CreateSubKey(info.RegistryPath);
      if ((string)key.GetValue(FirstLoadValueName + dte.Version, "1") == "1")
      {
        AddToolboxItems(dte, info.ToolboxCategory, info.ToolboxItemTypes);
        // The key stays open for MarkFirstLoadDone, which writes "0"; if that is never called, the
        // next load adds the Toolbox items again.
        firstLoadKey = key;
      }
      else
        key.Close();
      CheckDownloadDialog(uiService);
    }

    internal void MarkFirstLoadDone()
    {
      if (firstLoadKey != null)
      {
        firstLoadKey.SetValue(FirstLoadValueName + dte.Version, "0");
        firstLoadKey.Close();
        firstLoadKey = null;
      }
    }

    /// <summary>
    /// Any failure, including an empty type list, ends in one warning that tells the user to add
    /// the components by hand.
    /// </summary>
    private void AddToolboxItems(EnvDTE._DTE application, string category, string[] typeNames)
    {
      try
      {
        IComServiceProvider serviceProvider = application as IComServiceProvider;
        Guid toolboxGuid = typeof(IToolboxService).GUID;
        IToolboxService toolbox = (IToolboxService)serviceProvider.QueryService(ref toolboxGuid, ref toolboxGuid);
        VsHelpMode helpMode = DesignHelpers.GetHelpMode();

        if (typeNames.Length == 0)
          throw new ArgumentException("No components specified.");

        Hashtable assemblies = new Hashtable();
        foreach (string typeName in typeNames)
        {
          string className;
          string[] assemblyNames;
          // Each entry is "Class, Assembly"; for example "N.Widget, LibA" gives className
          // "N.Widget" and assemblyNames ["LibA"], while an entry without a comma is looked up
          // with an empty assembly name.
          int commaIndex = typeName.IndexOf(',');
          if (commaIndex >= 0)
          {
            className = typeName.Substring(0, commaIndex).Trim();
            assemblyNames = typeName.Substring(commaIndex + 1).Trim().Split(new char[] { ',' });
          }
          else
          {
            className = typeName;
            assemblyNames = new string[] { "" };
          }

          foreach (string assemblyName in assemblyNames)
          {
            // Loaded assemblies are kept in the table by name, so later entries from the same
            // assembly reuse them.
            Assembly assembly = (Assembly)assemblies[assemblyName];
            if (assembly == null)
            {
              // A bare assembly name has no directory part, so the path is empty and the name is
              // loaded by partial name; in HelpViewer23 mode the path is instead built under
              // Common Files from the name plus ".dll".
              string assemblyPath = Path.GetDirectoryName(assemblyName);
              if (helpMode == VsHelpMode.HelpViewer23)
                assemblyPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"devart\dotConnect\NET2"), assemblyName + ".dll");

              if (string.IsNullOrEmpty(assemblyPath))
                assembly = Assembly.LoadWithPartialName(assemblyName);
              else
              {
                try
                {
                  // A file that cannot be read as an assembly leaves assembly null, and its types
                  // are skipped.
                  assembly = Assembly.Load(AssemblyName.GetAssemblyName(assemblyPath));
                }
                catch
                {
                  assembly = null;
                }
              }
              assemblies[assemblyName] = assembly;
            }

            if (assembly != null)
            {
              Type componentType = assembly.GetType(className);
              if (componentType != null)
              {
                Type itemType = typeof(ToolboxItem);
                object[] attributes = componentType.GetCustomAttributes(typeof(ToolboxItemAttribute), true);
                // The component's own ToolboxItemAttribute picks the item class, except for a web
                // control item, which falls back to the plain ToolboxItem.
                if (attributes != null && attributes.Length > 0 && ((ToolboxItemAttribute)attributes[0]).ToolboxItemType != typeof(System.Web.UI.Design.WebControlToolboxItem))
                  itemType = ((ToolboxItemAttribute)attributes[0]).ToolboxItemType;
                ToolboxItem item = CreateToolboxItem(itemType, componentType);
                // Removing first keeps a repeat run from listing the same component twice in the
                // category.
                toolbox.RemoveToolboxItem(item);
                toolbox.AddToolboxItem(item, category);
              }
            }
          }
        }

        // Selects the provider's category after adding, if the Toolbox reports it among its
        // category names.
        foreach (string categoryName in toolbox.CategoryNames)
        {
          if (categoryName == category)
          {
            toolbox.SelectedCategory = categoryName;
            break;
          }
        }
      }
      catch
      {
        MessageBox.Show(ToolboxErrorMessage, WarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
    }

    internal void LaunchUpgradeWizard()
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

        RunUpgradeWizard(host, currentProject, projectName);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, GetProviderInfo().ProviderName, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    protected virtual void RunUpgradeWizard(IDesignerHost host, IIdeProject project, string projectName)
    {
      UpgWizardLauncherService.ActivateUpgradeWizard(dte, host, project, projectName);
    }

    internal void LaunchLinqUpgradeWizard()
    {
      try
      {
        IDesignerHost host;
        IIdeProject currentProject;
        string projectName;

        VsIdeProject.GetCurrentProject(dte, out host, out currentProject, out projectName);
        if (currentProject == null)
        {
          MessageBox.Show("Unable to start Linq Upgrade Wizard. No project selected.", GetProviderInfo().ProviderName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return;
        }

        LinqUpgWizardLauncherService.ActivateLinqUpgradeWizard(dte, host, currentProject, projectName);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, GetProviderInfo().ProviderName, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// These visibility hooks return true here; DbToolsPackage reads them when it registers the
    /// menu commands, so a subclass hides a command by overriding one.
    /// </summary>
    internal virtual bool IsMigrationWizardVisible()
    {
      return true;
    }

    internal virtual bool IsDataSetWizardVisible()
    {
      return true;
    }

    internal virtual bool IsDocumentationVisible()
    {
      return true;
    }

    internal virtual bool IsDbMonitorVisible()
    {
      return true;
    }

    internal virtual bool IsLinqUpgradeVisible()
    {
      return true;
    }

    internal virtual bool IsUpgradeVisible()
    {
      return true;
    }

    /// <summary>
    /// A custom item class is created through its parameterless constructor and is not given
    /// componentType; only the default ToolboxItem receives the component type.
    /// </summary>
    protected virtual ToolboxItem CreateToolboxItem(Type itemType, Type componentType)
    {
      if (itemType != typeof(ToolboxItem))
        return (ToolboxItem)Activator.CreateInstance(itemType);
      return new ToolboxItem(componentType);
    }

    /// <summary>
    /// Lets the package reach the IDE automation object so it can hook build events.
    /// </summary>
    internal EnvDTE._DTE GetDte()
    {
      return dte;
    }
  }
}
