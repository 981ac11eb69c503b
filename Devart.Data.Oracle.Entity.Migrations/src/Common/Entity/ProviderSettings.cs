namespace Devart.Common.Entity
{
  /// <summary>
  /// Provider-wide settings that migrations read, such as the tablespace new tables go to when a
  /// migration names none.
  /// </summary>
  public class ProviderSettings
  {
    private static readonly ProviderSettings _provider = new ProviderSettings();
    private string _defaultTablespace;

    public static ProviderSettings GetProvider()
    {
      return _provider;
    }

    public ProviderSettings GetSettings()
    {
      return this;
    }

    /// <summary>
    /// Gets or sets the tablespace of new tables; null leaves it to the server.
    /// </summary>
    public string DefaultTablespace
    {
      get { return _defaultTablespace; }
      set { _defaultTablespace = value; }
    }

    public string GetDefaultTablespace()
    {
      return _defaultTablespace;
    }
  }
}
