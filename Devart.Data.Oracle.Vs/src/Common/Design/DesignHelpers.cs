using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Devart.Common.Design
{
  /// <summary>
  /// The help systems an IDE may have, oldest first.
  /// </summary>
  internal enum VsHelpMode
  {
    None,
    Help2,
    HelpViewer10,
    HelpViewer20,
    HelpViewer21,
    HelpViewer22,
    HelpViewer23
  }

  internal static class DesignHelpers
  {
    private static readonly string[] ViewerVersions = { "v2.3", "v2.2", "v2.1", "v2.0", "v1.0" };
    private static readonly VsHelpMode[] ViewerModes = { VsHelpMode.HelpViewer23, VsHelpMode.HelpViewer22, VsHelpMode.HelpViewer21, VsHelpMode.HelpViewer20, VsHelpMode.HelpViewer10 };

    /// <summary>
    /// The newest help system registered on the machine: a Help Viewer version under
    /// SOFTWARE\Microsoft\Help, else Help 2, else none.
    /// </summary>
    public static VsHelpMode GetHelpMode()
    {
      for (int i = 0; i < ViewerVersions.Length; i++)
        if (KeyExists(@"SOFTWARE\Microsoft\Help\" + ViewerVersions[i]))
          return ViewerModes[i];
      return KeyExists(@"SOFTWARE\Microsoft\MSHelp\2.0") ? VsHelpMode.Help2 : VsHelpMode.None;
    }

    /// <summary>
    /// Whether the provider's documentation is installed in the catalog of that help viewer.
    /// </summary>
    public static bool IsHelpInstalled(VsHelpMode helpMode, string providerName, string edition)
    {
      int index = Array.IndexOf(ViewerModes, helpMode);
      return index >= 0 && KeyExists(string.Format(@"SOFTWARE\Microsoft\Help\{0}\Products\{1}\{2}", ViewerVersions[index], providerName, edition));
    }

    private static bool KeyExists(string name)
    {
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(name))
        return key != null;
    }
  }

  /// <summary>
  /// The database monitor, where its setup registered it.
  /// </summary>
  internal static class DbMonitorDesigner
  {
    public static string MonitorLocation
    {
      get
      {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Devart\DbMonitor"))
          return key == null ? null : key.GetValue("Location") as string;
      }
    }

    public static bool IsDbMonitorInstalled()
    {
      string location = MonitorLocation;
      return location != null && File.Exists(location);
    }
  }

  internal static class DatabaseTools
  {
    /// <summary>
    /// The database tools are offered in every IDE the package loads in.
    /// </summary>
    public static bool GetIsSupportedStudio()
    {
      return true;
    }
  }

  internal static class WebLauncher
  {
    public enum BrowserMode
    {
      CommandLine
    }

    /// <summary>
    /// Runs a browser's command line: the program (quoted, or up to the first space) and its
    /// arguments, where "%1" stands for the address that ends the line.
    /// </summary>
    public static void Execute(string command, BrowserMode mode, bool noWait, int waitMilliseconds)
    {
      command = command.Trim();
      int programEnd = command.StartsWith("\"") ? command.IndexOf('"', 1) + 1 : command.IndexOf(' ');
      string program = (programEnd <= 0 ? command : command.Substring(0, programEnd)).Trim('"');
      string arguments = programEnd <= 0 ? "" : command.Substring(programEnd).Trim();
      int last = arguments.LastIndexOf(' ');
      if (arguments.Contains("%1") && last >= 0)
        arguments = arguments.Substring(0, last).Replace("%1", arguments.Substring(last + 1));
      ProcessStartInfo startInfo = new ProcessStartInfo(program, arguments);
      startInfo.UseShellExecute = false;
      Process process = Process.Start(startInfo);
      if (!noWait)
        process.WaitForExit(waitMilliseconds);
    }
  }
}
