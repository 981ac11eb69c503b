// Stand-in for the IDE shell's services: broadcast messages and the startup state, tool windows,
// the toolbox, help, the UI service and build events. Each records what it was asked to do.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;

namespace Ide
{
	public class ShellModel
	{
		private readonly Dictionary<uint, IVsBroadcastMessageEvents> sinks = new Dictionary<uint, IVsBroadcastMessageEvents>();
		private uint nextCookie = 1;

		public ShellModel()
		{
			Zombie = true;
		}

		/// <summary>
		/// True until the shell has finished starting.
		/// </summary>
		public bool Zombie { get; set; }

		public int AdviseBroadcastMessages(IVsBroadcastMessageEvents pSink, out uint pdwCookie)
		{
			pdwCookie = nextCookie++;
			sinks.Add(pdwCookie, pSink);
			return 0;
		}

		public int UnadviseBroadcastMessages(uint dwCookie)
		{
			sinks.Remove(dwCookie);
			return 0;
		}

		public int GetProperty(int propid, out object pvar)
		{
			if (propid != (int)__VSSPROPID.VSSPROPID_Zombie)
				throw new NotImplementedException("Shell property " + propid + " is not part of the IDE stand-in.");
			pvar = Zombie;
			return 0;
		}

		public void Broadcast(uint msg)
		{
			foreach (IVsBroadcastMessageEvents sink in new List<IVsBroadcastMessageEvents>(sinks.Values))
				sink.OnBroadcastMessage(msg, IntPtr.Zero, IntPtr.Zero);
		}
	}

	/// <summary>
	/// Tool windows the IDE has, and those shown.
	/// </summary>
	public class UIShellModel
	{
		public readonly List<Guid> ToolWindows = new List<Guid>();
		public readonly List<Guid> Shown = new List<Guid>();

		public int FindToolWindow(uint grfFTW, ref Guid rguidPersistenceSlot, out IVsWindowFrame ppWindowFrame)
		{
			// grfFTW is ignored, so no window is created; the real shell creates one when asked to
			// force creation.
			ppWindowFrame = ToolWindows.Contains(rguidPersistenceSlot) ? Dispatcher.For<IVsWindowFrame>(new WindowFrameModel(this, rguidPersistenceSlot)) : null;
			return 0;
		}
	}

	public class WindowFrameModel
	{
		private readonly UIShellModel shell;
		private readonly Guid guid;

		public WindowFrameModel(UIShellModel shell, Guid guid)
		{
			this.shell = shell;
			this.guid = guid;
		}

		public int Show()
		{
			shell.Shown.Add(guid);
			return 0;
		}
	}

	public class ToolboxModel
	{
		public readonly List<KeyValuePair<string, ToolboxItem>> Items = new List<KeyValuePair<string, ToolboxItem>>();

		public void AddToolboxItem(ToolboxItem toolboxItem, string category)
		{
			Items.Add(new KeyValuePair<string, ToolboxItem>(category, toolboxItem));
		}

		public void RemoveToolboxItem(ToolboxItem toolboxItem)
		{
			Items.RemoveAll(item => item.Value.TypeName == toolboxItem.TypeName);
		}

		public CategoryNameCollection CategoryNames
		{
			get { return new CategoryNameCollection(Items.ConvertAll(item => item.Key).ToArray()); }
		}

		public string SelectedCategory { get; set; }
	}

	public class HelpModel
	{
		public readonly List<string> Topics = new List<string>();

		public void DisplayTopicFromURL(string pszURL)
		{
			Topics.Add(pszURL);
		}
	}

	public class UIServiceModel
	{
		public IWin32Window GetDialogOwnerWindow()
		{
			// Null here; the real service returns the IDE's main window.
			return null;
		}
	}

	/// <summary>
	/// Build events: handlers added to OnBuildBegin run when a build begins.
	/// </summary>
	public class BuildEventsModel
	{
		public event EnvDTE._dispBuildEvents_OnBuildBeginEventHandler OnBuildBegin;

		public void BeginBuild(EnvDTE.vsBuildScope scope, EnvDTE.vsBuildAction action)
		{
			if (OnBuildBegin != null)
				OnBuildBegin(scope, action);
		}
	}
}
