namespace Devart.Common.Addin
{
  /// <summary>
  /// Descriptive data about the provider, such as name, version, publisher, support contacts and
  /// edition.
  /// </summary>
  internal struct AddinInfo
  {
    public string ProviderName;
    public string ProviderVersion;
    public string Publisher;
    public string Copyright;
    public string Website;
    public string[] Keywords;
    public string SupportEmail;
    public string SupportUrl;
    public string LicenseName;
    public string Edition;
  }
}
