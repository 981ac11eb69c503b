/*
 * Holds the unsigned command ids for the add-in's menu commands. The first group rises in steps of
 * 256 from 256 to 2304, and the support group rises in the same steps from 4096 to 4864.
 */
namespace Devart.Common.Addin
{
  internal static class AddinCommandIds
  {
    public const uint DocumentationCommand = 256u;
    public const uint ToolWindowCommand = 512u;
    public const uint DataSetWizardCommand = 768u;
    public const uint UpgradeWizardCommand = 1024u;
    public const uint MigrationWizardCommand = 1280u;
    public const uint DbMonitorCommand = 1536u;
    public const uint WebsiteCommand = 1792u;
    public const uint DbMonitorDownloadCommand = 2048u;
    public const uint DownloadToolsCommand = 2304u;
    /// <summary>
    /// The ids skip from 2304 to 4096, leaving a gap before the support commands.
    /// </summary>
    public const uint SupportCommand = 4096u;
    public const uint SettingsCommand = 4352u;
    public const uint LicenseCommand = 4608u;
    public const uint LinqUpgradeCommand = 4864u;
  }
}
