/*
 * A screen-centred 600x400 window that fills itself with a read-only, monospaced text box;
 * construct it, then pass the text through InitForm.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Data.Linq.DebuggerVisualizer
{
	/// <summary>
	/// Dialog that shows a query text read-only.
	/// </summary>
	internal class SqlVisualizerForm : Form
	{
		private readonly TextBox tbQuery;

		public SqlVisualizerForm()
		{
			tbQuery = new TextBox();
			tbQuery.Multiline = true;
			tbQuery.ReadOnly = true;
			tbQuery.ScrollBars = ScrollBars.Both;
			// With wrapping off, long lines stay whole and the horizontal scroll bar is used.
			tbQuery.WordWrap = false;
			tbQuery.Dock = DockStyle.Fill;
			tbQuery.Font = new Font(FontFamily.GenericMonospace, 9F);
			Controls.Add(tbQuery);
			Text = "Query Text Visualizer";
			ClientSize = new Size(600, 400);
			StartPosition = FormStartPosition.CenterScreen;
		}

		public void InitForm(string queryText)
		{
			tbQuery.Text = queryText;
		}
	}
}
