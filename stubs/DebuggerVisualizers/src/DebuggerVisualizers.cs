// Stand-in for the IDE's debugger-visualizer API: the members the visualizers call, and a
// development host that shows a visualizer for a given object outside a debugger.
using System;
using System.Windows.Forms;

namespace Microsoft.VisualStudio.DebuggerVisualizers
{
	public interface IDialogVisualizerService
	{
		DialogResult ShowDialog(Form form);
	}

	public interface IVisualizerObjectProvider
	{
		object GetObject();
	}

	public abstract class DialogDebuggerVisualizer
	{
		protected internal abstract void Show(IDialogVisualizerService windowService, IVisualizerObjectProvider objectProvider);
	}

	/// <summary>
	/// Shows the given visualizer for the given object, as the debugger would for a value.
	/// </summary>
	public class VisualizerDevelopmentHost : IDialogVisualizerService, IVisualizerObjectProvider
	{
		private readonly object target;
		private readonly Type visualizer;

		public VisualizerDevelopmentHost(object objectToVisualize, Type visualizer)
		{
			target = objectToVisualize;
			this.visualizer = visualizer;
		}

		public void ShowVisualizer()
		{
			((DialogDebuggerVisualizer)Activator.CreateInstance(visualizer)).Show(this, this);
		}

		public DialogResult ShowDialog(Form form)
		{
			return form.ShowDialog();
		}

		public object GetObject()
		{
			return target;
		}
	}
}
