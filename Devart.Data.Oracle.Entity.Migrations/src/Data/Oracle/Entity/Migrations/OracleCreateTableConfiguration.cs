using System.ComponentModel;
using System.Data.Entity.Migrations;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  /// <summary>
  /// The class describes the parameters that can be passed through the Oracle Code First Migrations API.
  /// </summary>
  public class OracleCreateTableConfiguration : OperationConfiguration
  {
    private string _tablespace;
    private bool _unlogged;
    private string _identityTriggerName;
    private string _identitySequenceName;

    /// <summary>
    /// Initializes a new instance of the <see cref="Devart.Data.Oracle.Entity.Migrations.OracleCreateTableConfiguration"/> class.
    /// </summary>
    public OracleCreateTableConfiguration()
    {
      // Every new instance starts with the provider's default tablespace, so reading options
      // without metadata still yields that tablespace.
      this.Tablespace = ProviderSettings.GetProvider().GetSettings().GetDefaultTablespace();
    }

    /// <summary>
    /// Gets or sets a tablespace of a table.
    /// </summary>
    public string Tablespace
    {
      get { return _tablespace; }
      set { _tablespace = value; }
    }

    /// <summary>
    /// Gets or sets the boolean value that indicates whether the table is indicated as UNLOGGED.
    /// </summary>
    public bool Unlogged
    {
      get { return _unlogged; }
      set { _unlogged = value; }
    }

    ///<summary>
    ///Identity column trigger name
    ///</summary>
    public string IdentityTriggerName
    {
      get { return _identityTriggerName; }
      set { _identityTriggerName = value; }
    }

    ///<summary>
    ///Identity column sequence name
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
  public class CreateTableConfiguration : OracleCreateTableConfiguration
  {
  }
}
