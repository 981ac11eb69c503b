// Stand-in for the model designer's shell: its module registry, messages and windows, the options
// module that gives each options page its control, and the solution questions it asks the IDE.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell
{
	public static class ServiceManager
	{
		public static readonly ModuleService Modules = new ModuleService();
		public static readonly MessageService Messages = new MessageService();
		public static readonly WindowService Windows = new WindowService();
	}

	/// <summary>
	/// Modules by id: the designer's options module is known from the start.
	/// </summary>
	public class ModuleService
	{
		private readonly Dictionary<Guid, object> modules = new Dictionary<Guid, object>
		{
			{ Devart.Shell.Serializing.OptionsModule.Id, new Devart.Shell.Serializing.OptionsModule() }
		};

		public object LoadModule(Guid id)
		{
			object module;
			if (!modules.TryGetValue(id, out module))
				throw new ArgumentException("No module " + id + ".");
			return module;
		}
	}

	public class MessageService
	{
		public void ShowError(IWin32Window owner, Exception exception)
		{
			MessageBox.Show(owner, exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}

	public class WindowService
	{
		public IWin32Window DialogOwner { get; set; }
	}
}

namespace Devart.Shell.VS
{
	public interface IOptionProvider
	{
		object CreateOptionPage(string pageId);
	}
}

namespace Devart.Shell.Controls
{
	/// <summary>
	/// An options page's control: ValidateControls throws when a value is not acceptable.
	/// </summary>
	public class BaseOptionsControl : UserControl
	{
		public virtual void ValidateControls()
		{
		}
	}
}

namespace Devart.Shell.Serializing
{
	/// <summary>
	/// The designer's options module: a control per options page, each with a name-length limit
	/// that must be a whole number from 1 to 128.
	/// </summary>
	public class OptionsModule : Devart.Shell.VS.IOptionProvider
	{
		public static readonly Guid Id = new Guid("0A62FB8B-91A2-4e73-B80A-1C517EF24B90");

		public object CreateOptionPage(string pageId)
		{
			return new OptionsControl(pageId);
		}

		private class OptionsControl : Devart.Shell.Controls.BaseOptionsControl
		{
			private readonly TextBox edLength;

			public OptionsControl(string pageId)
			{
				Name = pageId;
				Controls.Add(new Label { Text = pageId + ": maximum name length", Location = new Point(8, 8), AutoSize = true });
				edLength = new TextBox { Name = "edLength", Text = "30", Location = new Point(8, 28), Size = new Size(80, 20) };
				Controls.Add(edLength);
			}

			public override void ValidateControls()
			{
				int length;
				if (!int.TryParse(edLength.Text, out length) || length < 1 || length > 128)
					throw new FormatException("The maximum name length must be a whole number from 1 to 128.");
			}
		}
	}
}

namespace Devart.Shell.Vs.Packages
{
	/// <summary>
	/// The questions the designer asks the IDE about the solution.
	/// </summary>
	public interface ISolutionStructureProvider
	{
		bool GetSolution(EntityDeveloper.TemplateEngine.OutputInfo outputInfo);

		System.Reflection.Assembly ResolveReferencedAssembly(string assemblyName);

		string GetReferencedAssemblyPath(string assemblyName);

		string GetModelProjectDirectory(string fullModelFileName);

		string GetConfigurationFile();

		bool IsNetCoreProject();
	}
}
