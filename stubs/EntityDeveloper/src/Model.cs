// Stand-in for the model designer's core: the model and its settings, the registry of the maker's
// providers, the output location and its picker dialog, refactoring requests and name escaping.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace EntityDeveloper.EntityFramework
{
	public enum EntityFrameworkVersion
	{
		EF1,
		EF4,
		EF5,
		EF6
	}
}

namespace EntityDeveloper
{
	using EntityDeveloper.EntityFramework;

	public class EntityContextModel
	{
		public ModelConnection Connection { get; set; }

		public ModelSettings Settings { get; } = new ModelSettings();
	}

	public class ModelConnection
	{
		public string ProviderName { get; set; }
	}

	public class ModelSettings
	{
		public ModelFirstSettings ModelFirstSettings { get; } = new ModelFirstSettings();

		public EntityFrameworkVersion EntityFrameworkVersion { get; set; }
	}

	public class ModelFirstSettings
	{
		public string TargetProviderName { get; set; }
	}

	/// <summary>
	/// The maker's data providers: their invariant names start with "Devart.Data.", and each is
	/// installed in a folder of that name under ProvidersFolder, a setting of this machine.
	/// </summary>
	public static class ProvidersManager
	{
		public static string ProvidersFolder { get; set; }

		public static bool IsDevartProvider(string invariantName)
		{
			return invariantName != null && invariantName.StartsWith("Devart.Data.", StringComparison.Ordinal);
		}

		public static string GetDevartProviderFolder(string invariantName)
		{
			if (ProvidersFolder == null || !IsDevartProvider(invariantName))
				return null;
			string folder = Path.Combine(ProvidersFolder, invariantName);
			return Directory.Exists(folder) ? folder : null;
		}
	}

	public enum RefactoringCodeKind
	{
		ClassName,
		EnumName,
		PropertyName,
		EnumMemberName,
		Namespace
	}

	/// <summary>
	/// A rename the model asks for: a member or namespace names its class (or enum) in ParentName.
	/// </summary>
	public class RefactoringCodeObject
	{
		public RefactoringCodeKind Kind { get; set; }

		public string Name { get; set; }

		public string NewName { get; set; }

		public string ParentName { get; set; }
	}

	public enum OutputProjectItemType
	{
		Solution,
		Project,
		Folder
	}

	public class OutputProjectItem
	{
		public string Name { get; set; }

		public OutputProjectItem Parent { get; set; }

		public OutputProjectItemType Type { get; set; }

		public List<OutputProjectItem> SubItems { get; } = new List<OutputProjectItem>();
	}
}

namespace EntityDeveloper.EdmxProvider
{
	public static class ModelUtils
	{
		/// <summary>
		/// The name as the language must write it to use it as an identifier.
		/// </summary>
		public static string GetEscapedString(string name, CodeDomProvider provider)
		{
			return name == null ? null : provider.CreateEscapedIdentifier(name);
		}
	}
}

namespace EntityDeveloper.TemplateEngine
{
	/// <summary>
	/// Where generated code goes: a project, or a folder path in one.
	/// </summary>
	public class OutputInfo
	{
		public string Project { get; set; }

		public string ProjectFolder { get; set; }
	}
}

namespace EntityDeveloper.Dialogs
{
	/// <summary>
	/// Shows the solution as a tree to pick the output project or folder from.
	/// </summary>
	public class SelectProjectFolderForm : Form
	{
		private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };

		public SelectProjectFolderForm()
		{
			Text = "Select Output Location";
			ClientSize = new Size(320, 360);
			Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(152, 8) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 8) };
			tree.AfterSelect += delegate
			{
				SelectedItem = (EntityDeveloper.OutputProjectItem)tree.SelectedNode.Tag;
				ok.Enabled = SelectedItem.Type != EntityDeveloper.OutputProjectItemType.Solution;
			};
			buttons.Controls.AddRange(new Control[] { ok, cancel });
			Controls.Add(tree);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
			StartPosition = FormStartPosition.CenterParent;
		}

		public EntityDeveloper.OutputProjectItem RootItem
		{
			get { return tree.Nodes.Count == 0 ? null : (EntityDeveloper.OutputProjectItem)tree.Nodes[0].Tag; }
			set
			{
				tree.Nodes.Clear();
				tree.Nodes.Add(Node(value));
				tree.ExpandAll();
			}
		}

		public EntityDeveloper.OutputProjectItem SelectedItem { get; private set; }

		private static TreeNode Node(EntityDeveloper.OutputProjectItem item)
		{
			TreeNode node = new TreeNode(item.Name) { Tag = item };
			node.Nodes.AddRange(item.SubItems.Select(Node).ToArray());
			return node;
		}
	}
}
