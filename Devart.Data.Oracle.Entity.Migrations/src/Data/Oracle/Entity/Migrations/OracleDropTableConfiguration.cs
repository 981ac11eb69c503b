using System.ComponentModel;
using System.Data.Entity.Migrations;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  ///<summary>
  ///The class describes the parameters that can be passed through the Oracle Code First Migrations API 
  ///</summary> 
  public class OracleDropTableConfiguration : OperationConfiguration
  {
    /// <summary>
    /// Nullable so that "not specified" can be told apart from an explicit true or false.
    /// </summary>
    private bool? _identitySequenceDroppingEnabled;
    private string _identitySequenceName;

    public OracleDropTableConfiguration()
    {
    }

    ///<summary>
    ///If true, we will drop the sequence that is used for identity purposes
    ///</summary> 
    public bool? IdentitySequenceDroppingEnabled
    {
      get { return _identitySequenceDroppingEnabled; }
      set { _identitySequenceDroppingEnabled = value; }
    }

    ///<summary>
    ///Name of the sequence
    ///</summary> 
    public string IdentitySequenceName
    {
      get { return _identitySequenceName; }
      set { _identitySequenceName = value; }
    }
  }

  /// <summary>
  /// Hidden from editor completion; it adds nothing and behaves exactly like the base class.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DropTableConfiguration : OracleDropTableConfiguration
  {
  }
}
