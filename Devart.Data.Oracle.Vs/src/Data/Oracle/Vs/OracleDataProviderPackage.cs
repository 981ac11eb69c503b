/*
 * A Visual Studio package for the Oracle provider. During Initialize it registers an
 * OracleProviderObjectFactory service that is created on demand, caches the DTE automation object
 * in a static field, and wraps that object in an OracleAddin. It also adds two menu commands whose
 * handlers launch the objects and package wizards through that add-in. The remaining overrides
 * give the base DbToolsPackage the product names, description, id, version, edition and
 * command-set GUID. Static helpers read the active document and window names from the cached DTE.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Data;
using Devart.Data.Oracle.Vs;
using Devart.Data.Oracle.Vs.DDEX;
using Devart.Data.Oracle.Addin;
using EnvDTE;
using Devart.Common.Addin;
using Devart.Common.Vs;

namespace Devart.Data.Oracle.Vs
{
  ///<summary>
  ///This is the class that implements the package exposed by this assembly.
  ///</summary>
  [
  PackageRegistration(UseManagedResourcesOnly = true),
  // Declares that this package uses the standard user registry root.
  DefaultRegistryRoot("Microsoft\\VisualStudio\\9.0"),
  ProvideService(typeof(OracleProviderObjectFactory), ServiceName="dotConnect for Oracle Provider Object Factory"),

    ProvideMenuResource(1000, 1),
    ProvideLoadKey("Standard", "5.00", "dotConnect for Oracle", "Devart", 1006),
    Guid("7A24CFC5-F408-4574-8B07-078DFE413305"),
    ComVisible(true)
  ]
  internal class OracleDataProviderPackage : DbToolsPackage
  {
    /// <summary>
    /// The field is static so the static helpers below can read it. It stays null until Initialize
    /// or GetAddin assigns it.
    /// </summary>
    internal static EnvDTE.DTE DTE;
    private OracleAddin OracleAddinHelper;

    /////////////////////////////////////////////////////////////////////////////
    // Overriden Package Implementation

    public OracleDataProviderPackage()
    {
    }

    protected override void Initialize()
    {
      ((IServiceContainer)this).AddService(typeof(OracleProviderObjectFactory), new ServiceCreatorCallback(CreateService), true);

      DTE = (EnvDTE.DTE)GetService(typeof(EnvDTE.DTE));
      // The helper is created before base.Initialize runs, so it already exists by then.
      OracleAddinHelper = new OracleAddin((EnvDTE._DTE)DTE);

      base.Initialize();

      OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;

      // If the menu command service is not available as an OleMenuCommandService, no wizard
      // commands are added.
      if (null != mcs)
      {
        CommandID commandID;

        // Each command id pairs the package GUID returned by GetCommandSetGuid with an id from
        // OracleCommandIds, cast to int.
        commandID = new CommandID(GetCommandSetGuid(), (int)OracleCommandIds.ObjectsWizardCommand);
        MenuCommand command = new MenuCommand(OnObjectsWizardClick, commandID);
        mcs.AddCommand(command);

        commandID = new CommandID(GetCommandSetGuid(), (int)OracleCommandIds.PackageWizardCommand);
        command = new MenuCommand(OnPackageWizardClick, commandID);
        mcs.AddCommand(command);
      }
    }

    private object CreateService(IServiceContainer container, Type serviceType)
    {
      if (serviceType == typeof(OracleProviderObjectFactory))
      {
        return new OracleProviderObjectFactory();
      }
      // Any other service type gets null.
      return null;
    }

    private void OnObjectsWizardClick(object sender, EventArgs e)
    {
      ((OracleAddin)GetAddin()).LaunchObjectsWizard();
    }

    private void OnPackageWizardClick(object sender, EventArgs e)
    {
      ((OracleAddin)GetAddin()).LaunchPackageWizard();
    }

    protected override DbToolsAddin GetAddin()
    {
        // When the cached helper has no DTE, the DTE is fetched again and both the static field
        // and the helper are rebuilt before the helper is returned.
        if (OracleAddinHelper.GetDte() == null)
        {
          DTE = (EnvDTE.DTE)GetService(typeof(EnvDTE.DTE));
          OracleAddinHelper = new OracleAddin((EnvDTE._DTE)DTE);
        }
        return OracleAddinHelper;
    }

    protected override string GetProductName()
    {
      return "Devart dotConnect for Oracle";
    }

    protected override string GetProductDescription()
    {
      return "Devart dotConnect for Oracle\r\nCopyright 2002 - 2018 Devart. All rights reserved.\r\nWeb: www.provider.example/oracle\r\nSupport: support@provider.example";
    }
    
    protected override string GetProductId()
    {
      return "9.6.540.0";
    }
    
    protected override Guid GetCommandSetGuid()
    {
      return PackageIdentifiers.PackageGuid;
    }
    
    internal static string GetActiveDocumentFullName()
    {
      // This returns null instead of throwing when there is no DTE or no active document.
      if (DTE != null && DTE.ActiveDocument != null)
        return DTE.ActiveDocument.FullName;
      return null;
    }

    internal static string GetActiveWindowFullName()
    {
      // This returns null when there is no DTE, no active window, or the window has no document.
      if (DTE != null && DTE.ActiveWindow != null && DTE.ActiveWindow.Document != null)
        return DTE.ActiveWindow.Document.FullName;
      return null;
    }

    protected override string GetProductShortName()
    {
      return "dotConnect for Oracle";
    }

    protected override string GetShortVersion()
    {
      return Devart.Common.Utils.TruncateVersion("9.6.540", 2);
    }

    protected override string GetEditionName()
    {
      return "Trial";
    }
  }
}
