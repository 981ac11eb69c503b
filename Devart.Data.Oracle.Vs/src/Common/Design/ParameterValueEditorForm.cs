/*
 * Edits one parameter's value through a control that subclasses may replace. The control is
 * created only in OnLoad, so LoadValue and SaveValue rely on the form having loaded first. OK
 * saves and closes; Cancel closes without touching the parameter.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Devart.Common.Design
{
  /// <summary>
  /// Edits one parameter's value: the editor control shows it, and OK writes it back.
  /// </summary>
  internal class ParameterValueEditorForm : Form
  {
    /// <summary>
    /// Held as object but cast to IDataParameter at each use, so anything else fails at the title
    /// line in the constructor.
    /// </summary>
    protected object parameter;
    private Control editor;

    public ParameterValueEditorForm(object parameter)
    {
      this.parameter = parameter;
      Text = "Value of " + ((IDataParameter)parameter).ParameterName;
      FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
      Button ok = new Button { Text = "OK" };
      Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
      ok.Click += delegate
      {
        // Saving precedes setting DialogResult, so an exception in SaveValue leaves the form open.
        SaveValue();
        DialogResult = DialogResult.OK;
      };
      // The flow runs right to left, so Cancel is rightmost with OK to its left.
      buttons.Controls.AddRange(new Control[] { cancel, ok });
      Controls.Add(buttons);
      AcceptButton = ok;
      CancelButton = cancel;
      StartPosition = FormStartPosition.CenterParent;
    }

    protected virtual Control CreateEditorControl()
    {
      return new TextBox { Multiline = true };
    }

    protected virtual void LoadValue()
    {
      object value = ((IDataParameter)parameter).Value;
      // null and DBNull both show as empty text.
      editor.Text = value == null || value is DBNull ? "" : Convert.ToString(value);
    }

    protected virtual void SaveValue()
    {
      ((IDataParameter)parameter).Value = editor.Text;
    }

    protected override void OnLoad(EventArgs e)
    {
      editor = CreateEditorControl();
      editor.Dock = DockStyle.Fill;
      Controls.Add(editor);
      // Brought to the front so the fill-docked editor takes only the space left above the bottom
      // button panel.
      editor.BringToFront();
      LoadValue();
      base.OnLoad(e);
    }
  }
}
