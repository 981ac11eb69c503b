namespace Devart.Common.Addin
{
  /// <summary>
  /// Descriptive data about the provider: its name, registry path, toolbox items, documentation and
  /// feedback page.
  /// </summary>
  internal struct AddinInfo
  {
    public string ProviderName;
    public string RegistryPath;
    public string Publisher;
    public string ToolboxCategory;
    public string FeedbackUrl;
    public string[] ToolboxItemTypes;
    public string DocumentationName;
    public string SupportUrl;
    public string LicenseName;
    public string DocumentationTitle;
  }
}
