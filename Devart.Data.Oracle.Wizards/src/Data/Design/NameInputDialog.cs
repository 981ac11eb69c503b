/*
 * Builds a fixed-size rename dialog in code. ClassName reads and writes the text box directly, so
 * a name set before showing is offered for editing and the edited text is read back afterwards.
 */
using System.CodeDom.Compiler;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Data.Design
{
	/// <summary>
	/// Asks for another name of a generated class; OK takes only a valid identifier.
	/// </summary>
	internal class NameInputDialog : Form
	{
		private readonly TextBox edName;

		public NameInputDialog(string objectKind, string projectName)
		{
			Label label = new Label { Text = string.Format("New {0} class name in project {1}:", objectKind, projectName), Location = new Point(12, 12), Size = new Size(316, 16) };
			edName = new TextBox { Location = new Point(12, 32), Size = new Size(316, 20) };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(172, 64) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(253, 64) };
			// Rechecked on every text change, including one made through ClassName: "1Pkg"
			// disables OK because an identifier cannot start with a digit, while "Pkg1" enables
			// it.
			edName.TextChanged += delegate { ok.Enabled = CodeGenerator.IsValidLanguageIndependentIdentifier(edName.Text); };
			Controls.AddRange(new Control[] { label, edName, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "Rename " + objectKind;
			ClientSize = new Size(340, 100);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
		}

		public string ClassName
		{
			get { return edName.Text; }
			set { edName.Text = value; }
		}

		public string DefaultName { get; set; }
	}
}
