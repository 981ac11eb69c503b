using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  /// <summary>
  /// Options for dropping an index; both values default to false and null.
  /// </summary>
  public class OracleDropIndexConfiguration : OperationConfiguration
  {
    private bool _force;
    private string _ctxIndexSet;

    public OracleDropIndexConfiguration()
    {
    }

    public bool Force
    {
      get { return _force; }
      set { _force = value; }
    }

    /// <summary>
    /// Gets or sets the name of oracle index set.
    /// </summary>
    public string CtxIndexSet
    {
      get { return _ctxIndexSet; }
      set { _ctxIndexSet = value; }
    }
  }
}
