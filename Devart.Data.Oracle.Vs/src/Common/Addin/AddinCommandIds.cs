namespace Devart.Common.Addin
{
  internal static class AddinCommandIds
  {
    /// <summary>
    /// Command ids are spaced 256 apart, each a multiple of 256, up to 4864.
    /// </summary>
    public const uint ShowWindowCommand = 256u;
    public const uint HideWindowCommand = 512u;
    public const uint RefreshCommand = 768u;
    public const uint SettingsCommand = 1024u;
    public const uint ExportCommand = 1280u;
    public const uint ImportCommand = 1536u;
    public const uint ValidateCommand = 1792u;
    public const uint ConnectCommand = 2048u;
    public const uint DisconnectCommand = 2304u;
    /// <summary>
    /// The ids skip from 2304 to 4096, leaving a gap before the execution commands.
    /// </summary>
    public const uint ExecuteCommand = 4096u;
    public const uint StopCommand = 4352u;
    public const uint HelpCommand = 4608u;
    public const uint AboutCommand = 4864u;
  }
}
