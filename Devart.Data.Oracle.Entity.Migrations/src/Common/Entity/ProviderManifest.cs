using System.Data.Entity.Migrations.Model;

namespace Devart.Common.Entity
{
  /// <summary>
  /// What the provider knows about the server a migration targets, made from EF's provider
  /// manifest token.
  /// </summary>
  internal abstract class ProviderManifest
  {
    private readonly string _token;

    protected ProviderManifest(string providerManifestToken)
    {
      _token = providerManifestToken;
    }

    public string GetToken()
    {
      return _token;
    }

    /// <summary>
    /// Gives the store column type of an EF primitive column with its facets.
    /// </summary>
    public abstract string GetColumnType(ColumnModel column);
  }
}
