/*
 * Debugger visualizer that fetches the inspected object and shows either its exception message in
 * an error box or, for text, the SQL form as a modal dialog.
 */
using System;
using Microsoft.VisualStudio.DebuggerVisualizers;
using System.Windows.Forms;

namespace Devart.Data.Linq.DebuggerVisualizer
{
	public sealed class QueryTextVisualizer : DialogDebuggerVisualizer
	{
		protected override void Show(IDialogVisualizerService windowService, IVisualizerObjectProvider objectProvider)
		{
			object objectData = objectProvider.GetObject();

			Exception exceptionData = objectData as Exception;
			if (exceptionData != null)
			{
				MessageBox.Show(exceptionData.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			using (SqlVisualizerForm visualizerForm = new SqlVisualizerForm())
			{
				// An object that is neither an Exception nor a string makes this cast throw; the
				// using block disposes the form once the dialog closes.
				visualizerForm.InitForm((string)objectData);
				windowService.ShowDialog(visualizerForm);
			}
		}
	}
}
