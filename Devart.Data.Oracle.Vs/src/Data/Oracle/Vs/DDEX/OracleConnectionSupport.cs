using System.Data.Common;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace Devart.Data.Oracle.Vs.DDEX
{
  /// <summary>
  /// The schema browser's connection to Oracle: its provider object is an OracleConnection.
  /// </summary>
  internal class OracleConnectionSupport : AdoDotNetConnectionSupport
  {
    public OracleConnectionSupport()
      : base(new OracleConnection())
    {
    }
  }

  /// <summary>
  /// The properties of an Oracle connection string.
  /// </summary>
  internal class OracleConnectionProperties : AdoDotNetConnectionProperties
  {
    public OracleConnectionProperties()
      : base(new DbConnectionStringBuilder())
    {
    }
  }

  /// <summary>
  /// The Add Connection dialog's fields for Oracle: data source, user id and password, each
  /// written into the connection properties as it is typed.
  /// </summary>
  internal class OracleConnectionUIControl : DataConnectionUIControl
  {
    private static readonly string[] PropertyNames = { "Data Source", "User Id", "Password" };
    private readonly TextBox[] boxes = new TextBox[PropertyNames.Length];
    private bool loading;

    public OracleConnectionUIControl()
    {
      TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
      layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
      for (int i = 0; i < PropertyNames.Length; i++)
      {
        string propertyName = PropertyNames[i];
        TextBox box = boxes[i] = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = propertyName == "Password" };
        box.TextChanged += delegate
        {
          if (!loading)
            ConnectionProperties[propertyName] = box.Text;
        };
        layout.Controls.Add(new Label { Text = propertyName + ":", AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
        layout.Controls.Add(box, 1, i);
      }
      Controls.Add(layout);
      Size = new System.Drawing.Size(300, 90);
    }

    public override void LoadProperties()
    {
      loading = true;
      for (int i = 0; i < PropertyNames.Length; i++)
        boxes[i].Text = (string)ConnectionProperties[PropertyNames[i]] ?? "";
      loading = false;
    }
  }
}
