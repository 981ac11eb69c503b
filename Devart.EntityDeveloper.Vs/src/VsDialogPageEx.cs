/*
 * Lets an options page get its content from a separately loaded module. FormattingGroupAttribute
 * names a module GUID and a page id. The VsDialogPageEx constructor reads that attribute from the
 * concrete subclass, loads the module and asks it for the page control. OnDeactivate runs the
 * control's validation and keeps the page open when validation throws.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

using Devart.Common.Vs;
using Devart.Common;
using Devart.Shell;
using Microsoft.VisualStudio;
using Devart.Shell.VS;

namespace Devart.EntityDeveloper.Vs
{
  /// <summary>
  /// ModuleId is parsed with new Guid, so it must be a valid GUID string or the page constructor
  /// throws.
  /// </summary>
  public class FormattingGroupAttribute : Attribute
  {
    public string PageId;
    public string ModuleId;

    public FormattingGroupAttribute(string pageId, string moduleId)
    {
      PageId = pageId;
      ModuleId = moduleId;
    }
  }

  public class VsDialogPageEx : VsDialogPage
  {
    public VsDialogPageEx()
    {
      Type t = GetType();
      // Inherited attributes count, and only the first match is used.
      object[] attributes = t.GetCustomAttributes(typeof(FormattingGroupAttribute), true);
      if (attributes.Length > 0)
      {
        FormattingGroupAttribute attr = (FormattingGroupAttribute)attributes[0];
        // The module has to implement IOptionProvider; if it does not, the cast throws.
        IOptionProvider provider = (IOptionProvider)ServiceManager.Modules.LoadModule(new Guid(attr.ModuleId));
        this.control = (Devart.Shell.Controls.BaseOptionsControl)provider.CreateOptionPage(attr.PageId);
      }
    }

    protected override void OnDeactivate(CancelEventArgs e)
    {
      try
      {
        ((Devart.Shell.Controls.BaseOptionsControl)control).ValidateControls();
      }
      catch (Exception ex)
      {
        ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner, ex);
        // Setting Cancel keeps the user on the page after the error is shown, so invalid input
        // cannot be left behind by switching pages.
        e.Cancel = true;
      }
    }

  }
}
