using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

// Windows Forms under Mono runs one window system for the whole process: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Runs code that shows a modal window, reads (or works) the first open form that the probe
	/// answers for, then closes it if it is still open.
	/// </summary>
	internal static class WinFormsDriver
	{
		public static string WhileShown(Action show, Func<Form, string> probe)
		{
			string seen = null;
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += (sender, e) =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				{
					string text = probe(form);
					if (text != null)
					{
						seen = text;
						timer.Stop();
						if (form.Visible && form.DialogResult == DialogResult.None)
							form.Close();
						return;
					}
				}
			};
			timer.Start();
			show();
			timer.Dispose();
			return seen;
		}

		/// <summary>
		/// A message box draws its text itself, so its string fields are read as well.
		/// </summary>
		public static string AllText(Control control)
		{
			var fields = control.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
				.Where(field => field.FieldType == typeof(string)).Select(field => (string)field.GetValue(control));
			return control.Text + "\n" + string.Join("\n", fields.Concat(control.Controls.Cast<Control>().Select(AllText)));
		}
	}
}
