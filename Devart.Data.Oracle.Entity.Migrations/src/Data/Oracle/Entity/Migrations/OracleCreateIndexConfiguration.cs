using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  /// <summary>
  /// The Oracle Text index type an index is created as; None makes a plain index.
  /// </summary>
  public enum CtxIndexType
  {
    None,
    Context,
    CtxCat,
    CtxRule,
    CtxXPath
  }

  /// <summary>
  /// The parameters of an index that can be passed through the Oracle Code First Migrations API.
  /// </summary>
  public class OracleCreateIndexConfiguration : OperationConfiguration
  {
    private bool _isBitmap;
    private bool _reversed;
    private bool _unsorted;
    private bool _unlogged;
    private string _expression;
    private string _tablespace;
    private CtxIndexType _ctxIndexType;
    private string _ctxIndexSet;
    private string _ctxIndexSetColumns;
    private string _ctxParameters;

    /// <summary>
    /// Gets or sets whether the index is a BITMAP index.
    /// </summary>
    public bool IsBitmap
    {
      get { return _isBitmap; }
      set { _isBitmap = value; }
    }

    /// <summary>
    /// Gets or sets whether the index is a REVERSE key index.
    /// </summary>
    public bool Reversed
    {
      get { return _reversed; }
      set { _reversed = value; }
    }

    /// <summary>
    /// Gets or sets whether the rows are taken as already sorted (NOSORT).
    /// </summary>
    public bool Unsorted
    {
      get { return _unsorted; }
      set { _unsorted = value; }
    }

    /// <summary>
    /// Gets or sets whether the index is created NOLOGGING.
    /// </summary>
    public bool Unlogged
    {
      get { return _unlogged; }
      set { _unlogged = value; }
    }

    /// <summary>
    /// Gets or sets the expression indexed instead of the columns (a function-based index).
    /// </summary>
    public string Expression
    {
      get { return _expression; }
      set { _expression = value; }
    }

    public string Tablespace
    {
      get { return _tablespace; }
      set { _tablespace = value; }
    }

    public CtxIndexType CtxIndexType
    {
      get { return _ctxIndexType; }
      set { _ctxIndexType = value; }
    }

    /// <summary>
    /// Gets or sets the index set of a CTXCAT index; it is created before the index.
    /// </summary>
    public string CtxIndexSet
    {
      get { return _ctxIndexSet; }
      set { _ctxIndexSet = value; }
    }

    /// <summary>
    /// Gets or sets the column list of the sub-index added to the index set.
    /// </summary>
    public string CtxIndexSetColumns
    {
      get { return _ctxIndexSetColumns; }
      set { _ctxIndexSetColumns = value; }
    }

    /// <summary>
    /// Gets or sets further text for the PARAMETERS clause of an Oracle Text index.
    /// </summary>
    public string CtxParameters
    {
      get { return _ctxParameters; }
      set { _ctxParameters = value; }
    }
  }
}
