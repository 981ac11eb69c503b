/*
 * Builds a fixed dialog with one labelled text box for each input or input-output parameter of the
 * command; output and return-value parameters get no row. Each box writes its parameter's Value as
 * the user types, so the values are already set by the time either button closes the form.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
  /// <summary>
  /// The command a dialog works on.
  /// </summary>
  internal class CommandContext
  {
    public DbCommand Command;
  }

  /// <summary>
  /// Asks the values of a command's input parameters before it runs; OK puts them into the
  /// parameters, an empty value as DBNull.
  /// </summary>
  internal class ColumnsDialog : Form
  {
    public ColumnsDialog(CommandContext context)
    {
      ClientSize = new Size(360, 60);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      int top = 12;
      foreach (DbParameter parameter in context.Command.Parameters)
      {
        if (parameter.Direction != ParameterDirection.Input && parameter.Direction != ParameterDirection.InputOutput)
          continue;
        // A per-iteration copy, so each box's handler writes to the parameter of its own row.
        DbParameter target = parameter;
        Controls.Add(new Label { Text = parameter.ParameterName, Location = new Point(12, top + 3), Size = new Size(120, 16) });
        TextBox value = new TextBox { Name = parameter.ParameterName, Location = new Point(136, top), Size = new Size(212, 20) };
        value.TextChanged += delegate { target.Value = value.Text.Length == 0 ? (object)DBNull.Value : value.Text; };
        // Every shown parameter starts as DBNull, so a box left untouched gives DBNull just as an
        // emptied one does.
        target.Value = DBNull.Value;
        Controls.Add(value);
        top += 28;
      }
      Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, top + 8) };
      Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, top + 8) };
      Controls.AddRange(new Control[] { ok, cancel });
      AcceptButton = ok;
      CancelButton = cancel;
      // Rows are 28 pixels apart from 12. With two parameters top ends at 68, the buttons sit at
      // 76 and the client height is 110.
      ClientSize = new Size(360, top + 42);
    }
  }
}
