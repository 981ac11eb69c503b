namespace Devart.Data.Oracle.Wizards
{
  using System.Collections;

  /// <summary>
  /// An Oracle object type listed by the objects wizard, with the attributes chosen for it (an
  /// empty list means all of them).
  /// </summary>
  internal class ObjectTypeInfo
  {
    public string Owner;
    public string TypeName;
    public ArrayList AllColumns;
    internal ArrayList fAttributes;

    public ArrayList Columns
    {
      get { return fAttributes; }
      set { fAttributes = value; }
    }

    public string ItemName
    {
      get { return TypeName; }
    }

    public override string ToString()
    {
      if (Owner == null || Owner == "")
        return TypeName;
      return Owner + "." + TypeName;
    }
  }
}
