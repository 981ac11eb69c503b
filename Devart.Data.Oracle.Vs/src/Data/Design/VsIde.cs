using System.Drawing.Design;

namespace Devart.Data.Design
{
  /// <summary>
  /// The IDE the design-time tools run in.
  /// </summary>
  internal class VsIde
  {
    private readonly EnvDTE._DTE dte;

    public VsIde(EnvDTE._DTE dte)
    {
      this.dte = dte;
    }

    public static VsIde Create(EnvDTE._DTE dte)
    {
      return new VsIde(dte);
    }

    public string Version
    {
      get { return dte.Version; }
    }
  }

  /// <summary>
  /// The toolbox item of the data link component.
  /// </summary>
  internal class DataLinkToolboxItem : ToolboxItem
  {
    public DataLinkToolboxItem()
      : base(typeof(DataLink))
    {
    }
  }
}
