/*
 * Shows the design-time tools' assembly version and, after SetVS, the IDE's version. The IDE line
 * stays empty until SetVS is called, so it should be called before the form is shown. OK is the
 * accept button and closes the form.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Devart.Data.Design;

namespace Devart.Common.Design
{
  /// <summary>
  /// The provider's settings and about form: the provider and the IDE it runs in.
  /// </summary>
  internal class FrmAbout : Form
  {
    private readonly Label lbIde;

    public FrmAbout()
    {
      Text = "Settings";
      ClientSize = new Size(360, 120);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      Label lbProvider = new Label { Location = new Point(12, 12), Size = new Size(336, 32),
        Text = "Oracle data provider design-time tools " + Assembly.GetExecutingAssembly().GetName().Version };
      lbIde = new Label { Location = new Point(12, 48), Size = new Size(336, 16) };
      Button ok = new Button { Text = "OK", Location = new Point(273, 86), DialogResult = DialogResult.OK };
      Controls.AddRange(new Control[] { lbProvider, lbIde, ok });
      AcceptButton = ok;
    }

    public void SetVS(VsIde ide)
    {
      // The version is read from the IDE wrapper at each call.
      lbIde.Text = "IDE version " + ide.Version;
    }
  }
}
