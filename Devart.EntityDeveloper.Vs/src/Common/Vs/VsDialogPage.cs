using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;

namespace Devart.Common.Vs
{
  /// <summary>
  /// An IDE options page that shows its control.
  /// </summary>
  public class VsDialogPage : DialogPage
  {
    protected Control control;

    protected override IWin32Window Window
    {
      get { return control; }
    }
  }
}
