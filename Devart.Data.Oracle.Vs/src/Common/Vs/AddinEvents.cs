using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Common.Vs
{
  /// <summary>
  /// Receives the shell's broadcast messages; at the first one after the shell has finished
  /// starting, it hooks the package's build events.
  /// </summary>
  internal class AddinEvents : IVsBroadcastMessageEvents
  {
    private readonly DbToolsPackage package;
    private bool hooked;

    public AddinEvents(DbToolsPackage package)
    {
      this.package = package;
    }

    public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
    {
      if (!hooked)
      {
        IVsShell shell = (IVsShell)((IServiceProvider)package).GetService(typeof(IVsShell));
        object zombie;
        shell.GetProperty((int)__VSSPROPID.VSSPROPID_Zombie, out zombie);
        if (!(bool)zombie)
        {
          hooked = true;
          package.HookBuildEvents();
        }
      }
      return 0;
    }
  }
}
