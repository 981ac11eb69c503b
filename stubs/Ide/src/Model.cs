// Stand-in for the IDE's automation model: a solution folder on disk, its projects (each
// .csproj/.vbproj below it; a folder with a web.config and no project file is a web site), their
// items, properties and references, open windows. Changes to items and references are written to
// the project file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms.Design;
using System.Xml.Linq;
using Microsoft.VisualStudio.Shell.Interop;

namespace Ide
{
	/// <summary>
	/// The proxy type of automation objects that are reached as plain objects (Project.Object).
	/// </summary>
	public interface IAutomationObject
	{
	}

	[StandsFor("_DTE", "DTE2", "IComServiceProvider")]
	public class DteModel
	{
		private readonly List<ProjectModel> projects = new List<ProjectModel>();
		private readonly ServiceContainer services = new ServiceContainer();

		private readonly List<object> topLevel = new List<object>();

		/// <summary>
		/// A solution file in the folder lists the projects and solution folders; without one, each
		/// .csproj/.vbproj below the folder is a project, and so is each folder with a web.config.
		/// </summary>
		public DteModel(string solutionFolder)
		{
			FolderName = Path.GetFullPath(solutionFolder);
			string solution = Directory.GetFiles(FolderName, "*.sln").FirstOrDefault();
			FullName = solution ?? FolderName;
			if (solution != null)
				ReadSolution(solution);
			else
			{
				foreach (string file in Directory.GetFiles(FolderName, "*.*proj", SearchOption.AllDirectories).OrderBy(file => file))
					if (file.EndsWith(".csproj") || file.EndsWith(".vbproj"))
						projects.Add(new ProjectModel(this, file, Path.GetDirectoryName(file)));
				foreach (string config in Directory.GetFiles(FolderName, "web.config", SearchOption.AllDirectories).OrderBy(file => file))
					if (!projects.Any(project => project.Folder == Path.GetDirectoryName(config)))
						projects.Add(new ProjectModel(this, null, Path.GetDirectoryName(config)));
				topLevel.AddRange(projects);
			}
			SelectedProject = projects.FirstOrDefault();
			Shell = new ShellModel();
			UIShell = new UIShellModel();
			Toolbox = new ToolboxModel();
			Help = new HelpModel();
			BuildEvents = new BuildEventsModel();
			CommandLineArguments = "";
			services.AddService(typeof(EnvDTE.DTE), Dte);
			services.AddService(typeof(IVsShell), Dispatcher.For<IVsShell>(Shell));
			services.AddService(typeof(IUIService), Dispatcher.For<IUIService>(new UIServiceModel()));
		}

		/// <summary>
		/// The IDE's services, which a package is sited on.
		/// </summary>
		public IServiceProvider Services
		{
			get { return services; }
		}

		public ShellModel Shell { get; private set; }

		public UIShellModel UIShell { get; private set; }

		public ToolboxModel Toolbox { get; private set; }

		public HelpModel Help { get; private set; }

		public BuildEventsModel BuildEvents { get; private set; }

		public string Version
		{
			// A fixed value in this stub, where the real DTE reports the version of the IDE that
			// is running.
			get { return "17.0"; }
		}

		public EnvDTE.vsIDEMode Mode
		{
			// Always design mode here, where the real DTE reports debug mode while a program is
			// being debugged.
			get { return EnvDTE.vsIDEMode.vsIDEModeDesign; }
		}

		public string CommandLineArguments { get; set; }

		public DocumentModel ActiveDocument
		{
			get { return ActiveWindow == null ? null : ActiveWindow.Document; }
		}

		public DteModel Events
		{
			get { return this; }
		}

		public object GetObject(string name)
		{
			// Only "Help" answers in this stub and other names throw, where the real DTE also
			// answers other registered names.
			if (name != "Help")
				throw new ArgumentException("No automation object named " + name + ".");
			return Dispatcher.For<Microsoft.VisualStudio.VSHelp.Help>(Help);
		}

		/// <summary>
		/// The IDE's services reached through its automation object, by interface GUID.
		/// </summary>
		public object QueryService(ref Guid guidService, ref Guid riid)
		{
			if (guidService == typeof(IVsUIShell).GUID)
				return Dispatcher.For<IVsUIShell>(UIShell);
			if (guidService == typeof(System.Drawing.Design.IToolboxService).GUID)
				return Dispatcher.For<System.Drawing.Design.IToolboxService>(Toolbox);
			// Only these two services are found here; any other GUID gives null, and riid is
			// ignored.
			return null;
		}

		public EnvDTE.DTE Dte
		{
			get { return Dispatcher.For<EnvDTE.DTE>(this); }
		}

		public string FullName { get; private set; }

		/// <summary>
		/// The project selected in the solution explorer.
		/// </summary>
		public ProjectModel SelectedProject { get; set; }

		public WindowModel ActiveWindow { get; set; }

		public object ActiveSolutionProjects
		{
			get { return SelectedProject == null ? new object[0] : new object[] { SelectedProject.Proxy }; }
		}

		public SolutionModel Solution
		{
			get { return new SolutionModel(this); }
		}

		public ProjectModel Project(string name)
		{
			return projects.First(project => project.Name == name);
		}

		public string FolderName { get; private set; }

		internal IEnumerable<object> TopLevel
		{
			get { return topLevel; }
		}

		private void ReadSolution(string solution)
		{
			Dictionary<string, object> byGuid = new Dictionary<string, object>();
			string text = File.ReadAllText(solution);
			foreach (System.Text.RegularExpressions.Match entry in System.Text.RegularExpressions.Regex.Matches(text,
				@"Project\(""\{(?<type>[^}]+)\}""\)\s*=\s*""(?<name>[^""]*)""\s*,\s*""(?<path>[^""]*)""\s*,\s*""(?<guid>\{[^}]+\})"""))
			{
				string path = Path.Combine(FolderName, entry.Groups["path"].Value.Replace('\\', Path.DirectorySeparatorChar));
				object item;
				if (entry.Groups["type"].Value.ToUpperInvariant() == "2150E333-8FDC-42A3-9474-1A3956D46DE8")
					item = new SolutionFolderModel(entry.Groups["name"].Value);
				else
				{
					ProjectModel project = Directory.Exists(path) ? new ProjectModel(this, null, path.TrimEnd(Path.DirectorySeparatorChar)) : new ProjectModel(this, path, Path.GetDirectoryName(path));
					projects.Add(project);
					item = project;
				}
				byGuid[entry.Groups["guid"].Value.ToUpperInvariant()] = item;
			}
			HashSet<object> nested = new HashSet<object>();
			foreach (System.Text.RegularExpressions.Match pair in System.Text.RegularExpressions.Regex.Matches(text, @"(?<child>\{[0-9A-Fa-f-]+\})\s*=\s*(?<parent>\{[0-9A-Fa-f-]+\})"))
			{
				object child, parent;
				if (byGuid.TryGetValue(pair.Groups["child"].Value.ToUpperInvariant(), out child) && byGuid.TryGetValue(pair.Groups["parent"].Value.ToUpperInvariant(), out parent)
					&& parent is SolutionFolderModel)
				{
					((SolutionFolderModel)parent).Children.Add(child);
					nested.Add(child);
				}
			}
			topLevel.AddRange(byGuid.Values.Where(item => !nested.Contains(item)));
		}
	}

	/// <summary>
	/// A solution folder: its items are the projects and folders nested in it.
	/// </summary>
	public class SolutionFolderModel
	{
		public SolutionFolderModel(string name)
		{
			Name = name;
			Children = new List<object>();
		}

		public string Name { get; private set; }

		internal List<object> Children { get; private set; }

		public string Kind
		{
			get { return EnvDTE80.ProjectKinds.vsProjectKindSolutionFolder; }
		}

		public object Object
		{
			// Null in this stub, where a real solution folder gives an EnvDTE80.SolutionFolder
			// object.
			get { return null; }
		}

		public CollectionModel ProjectItems
		{
			get { return new CollectionModel(typeof(EnvDTE.ProjectItem), Children.Select(child => (object)new SolutionFolderItemModel(child))); }
		}
	}

	public class SolutionFolderItemModel
	{
		private readonly object project;

		public SolutionFolderItemModel(object project)
		{
			this.project = project;
		}

		public string Name
		{
			get { return (string)project.GetType().GetProperty("Name").GetValue(project, null); }
		}

		public EnvDTE.Project SubProject
		{
			get { return Dispatcher.For<EnvDTE.Project>(project); }
		}
	}

	public class SolutionModel
	{
		private readonly DteModel dte;

		public SolutionModel(DteModel dte)
		{
			this.dte = dte;
		}

		public string FullName
		{
			get { return dte.FullName; }
		}

		public CollectionModel Projects
		{
			get { return new CollectionModel(typeof(EnvDTE.Project), dte.TopLevel); }
		}
	}

	/// <summary>
	/// An IDE collection: items by 1-based position or by name, enumerated as IDE objects.
	/// </summary>
	public class CollectionModel
	{
		private readonly Type itemType;
		private readonly List<object> items;

		public CollectionModel(Type itemType, IEnumerable<object> items)
		{
			this.itemType = itemType;
			this.items = items.ToList();
		}

		public int Count
		{
			get { return items.Count; }
		}

		public object Item(object index)
		{
			string name = index as string;
			object item = name != null
				? items.FirstOrDefault(candidate => (string)candidate.GetType().GetProperty("Name").GetValue(candidate, null) == name)
				: Convert.ToInt32(index) >= 1 && Convert.ToInt32(index) <= items.Count ? items[Convert.ToInt32(index) - 1] : null;
			if (item == null)
				throw new ArgumentException("The parameter is incorrect: " + index);
			return item;
		}

		public IEnumerator GetEnumerator()
		{
			return items.Select(item => Dispatcher.For(itemType, item)).ToList().GetEnumerator();
		}
	}

	public class ProjectModel
	{
		private const string WebSiteKind = "{E24C65DC-7377-472b-9ABA-BC803B73C61A}";
		private readonly DteModel dte;

		public ProjectModel(DteModel dte, string file, string folder)
		{
			this.dte = dte;
			File = file;
			Folder = folder;
		}

		public string File { get; private set; }

		public string Folder { get; private set; }

		public EnvDTE.Project Proxy
		{
			get { return Dispatcher.For<EnvDTE.Project>(this); }
		}

		public string Name
		{
			get { return File == null ? Path.GetFileName(Folder) : Path.GetFileNameWithoutExtension(File); }
		}

		public string Kind
		{
			get
			{
				if (File == null)
					return WebSiteKind;
				return File.EndsWith(".vbproj") ? "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}" : "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
			}
		}

		public string FullName
		{
			get { return File ?? Folder; }
		}

		public string UniqueName
		{
			get { return FullName.Substring(dte.FolderName.Length).TrimStart(Path.DirectorySeparatorChar); }
		}

		public EnvDTE.DTE DTE
		{
			get { return dte.Dte; }
		}

		/// <summary>
		/// A web site keeps no project globals.
		/// </summary>
		public object Globals
		{
			get { return File == null ? null : this; }
		}

		public string RootNamespace
		{
			get
			{
				XElement element = File == null ? null : Load().Descendants().FirstOrDefault(candidate => candidate.Name.LocalName == "RootNamespace");
				return element == null ? Name : element.Value;
			}
		}

		public PropertiesModel Properties
		{
			get { return new PropertiesModel(this); }
		}

		public object Object
		{
			get
			{
				if (File == null)
					return Dispatcher.For<IAutomationObject>(new WebSiteModel(this));
				return Dispatcher.For<VSLangProj.VSProject>(new VsProjectModel(this));
			}
		}

		public ProjectItemsModel ProjectItems
		{
			get { return new ProjectItemsModel(this, Folder); }
		}

		/// <summary>
		/// Adds an item to the project file, once; an SDK-style project takes its sources from the
		/// folder, so sources are not listed there.
		/// </summary>
		public void AddItem(string itemType, string include)
		{
			if (File == null)
				return;
			XDocument document = Load();
			XNamespace ns = document.Root.Name.Namespace;
			if ((itemType == "Compile" && document.Root.Attribute("Sdk") != null)
				|| document.Root.Elements(ns + "ItemGroup").Elements(ns + itemType).Any(item => (string)item.Attribute("Include") == include))
				return;
			document.Root.Add(new XElement(ns + "ItemGroup", new XElement(ns + itemType, new XAttribute("Include", include))));
			document.Save(File);
		}

		/// <summary>
		/// From TargetFramework (netcoreapp3.1, net8.0, net48) or TargetFrameworkVersion (v4.8).
		/// </summary>
		internal string TargetFrameworkMoniker
		{
			get
			{
				XElement element = File == null ? null : Load().Descendants().FirstOrDefault(candidate => candidate.Name.LocalName == "TargetFramework" || candidate.Name.LocalName == "TargetFrameworkVersion");
				string framework = element == null ? "v4.0" : element.Value;
				System.Text.RegularExpressions.Match core = System.Text.RegularExpressions.Regex.Match(framework, @"^(netcoreapp(?<v>\d+\.\d+)|net(?<v>[5-9]\d*\.\d+))");
				if (core.Success)
					return ".NETCoreApp,Version=v" + core.Groups["v"].Value;
				return ".NETFramework,Version=v" + (framework.StartsWith("v") ? framework.Substring(1) : string.Join(".", framework.Substring(3).ToCharArray()));
			}
		}

		internal string HintPath(string reference)
		{
			XElement item = File == null ? null : Load().Descendants().FirstOrDefault(candidate => candidate.Name.LocalName == "Reference" && (string)candidate.Attribute("Include") == reference);
			XElement hint = item == null ? null : item.Elements().FirstOrDefault(candidate => candidate.Name.LocalName == "HintPath");
			return hint == null ? null : Path.GetFullPath(Path.Combine(Folder, hint.Value.Replace('\\', Path.DirectorySeparatorChar)));
		}

		internal string RelativePath(string fileName)
		{
			return Path.GetFullPath(fileName).Substring(Folder.Length + 1).Replace('/', '\\');
		}

		/// <summary>
		/// Makes the item an embedded resource (build action 3), in place of how it was listed.
		/// </summary>
		internal void SetBuildAction(string path, int buildAction)
		{
			// Only build action 3 takes effect in this stub; other values are ignored, where the
			// real property sets any build action.
			if (File == null || buildAction != 3)
				return;
			string include = RelativePath(path);
			XDocument document = Load();
			document.Root.Descendants().Where(item => (string)item.Attribute("Include") == include).Remove();
			document.Root.Elements().Where(group => group.Name.LocalName == "ItemGroup" && !group.HasElements).Remove();
			document.Save(File);
			AddItem("EmbeddedResource", include);
		}

		internal IEnumerable<string> Items(string itemType)
		{
			if (File == null)
				return new string[0];
			return Load().Descendants().Where(item => item.Name.LocalName == itemType).Select(item => (string)item.Attribute("Include"));
		}

		private XDocument Load()
		{
			return XDocument.Load(File);
		}
	}

	public class PropertiesModel
	{
		private readonly ProjectModel project;

		public PropertiesModel(ProjectModel project)
		{
			this.project = project;
		}

		/// <summary>
		/// Only these five properties exist in this stub; a real project has many more.
		/// </summary>
		private static readonly string[] Names = { "FullPath", "RootNamespace", "DefaultNamespace", "AssemblyName", "TargetFrameworkMoniker" };

		public int Count
		{
			get { return Names.Length; }
		}

		public PropertyModel Item(object index)
		{
			if (!(index is string))
				index = Names[Convert.ToInt32(index) - 1];
			switch ((string)index)
			{
				case "FullPath":
					return new PropertyModel("FullPath", project.Folder + Path.DirectorySeparatorChar);
				case "RootNamespace":
				case "DefaultNamespace":
					return new PropertyModel((string)index, project.RootNamespace);
				case "AssemblyName":
					return new PropertyModel("AssemblyName", project.Name);
				case "TargetFrameworkMoniker":
					return new PropertyModel("TargetFrameworkMoniker", project.TargetFrameworkMoniker);
				default:
					throw new ArgumentException("Invalid property: " + index);
			}
		}
	}

	public class PropertyModel
	{
		public PropertyModel(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }

		public object Value { get; set; }
	}

	/// <summary>
	/// The files and folders of a project folder (or of a folder in it), bin and obj left out.
	/// </summary>
	public class ProjectItemsModel
	{
		private readonly ProjectModel project;
		private readonly string folder;

		public ProjectItemsModel(ProjectModel project, string folder)
		{
			this.project = project;
			this.folder = folder;
		}

		private List<object> All
		{
			get
			{
				if (!Directory.Exists(folder))
					return new List<object>();
				// Lists what is on disk in the folder, where the real collection lists the items
				// the project holds, which need not match the folder.
				return Directory.GetFileSystemEntries(folder).Where(path => path != project.File && Path.GetFileName(path) != "bin" && Path.GetFileName(path) != "obj")
					.OrderBy(path => path).Select(path => (object)new ProjectItemModel(project, path)).ToList();
			}
		}

		public int Count
		{
			get { return All.Count; }
		}

		public object Item(object index)
		{
			return new CollectionModel(typeof(EnvDTE.ProjectItem), All).Item(index);
		}

		public IEnumerator GetEnumerator()
		{
			return new CollectionModel(typeof(EnvDTE.ProjectItem), All).GetEnumerator();
		}

		public EnvDTE.Project ContainingProject
		{
			get { return project.Proxy; }
		}

		public ProjectItemModel AddFromFile(string fileName)
		{
			project.AddItem(fileName.EndsWith(".cs") || fileName.EndsWith(".vb") ? "Compile" : "None", RelativePath(fileName));
			return new ProjectItemModel(project, Path.GetFullPath(fileName));
		}

		public ProjectItemModel AddFolder(string name, string kind)
		{
			// The kind argument is ignored, and the folder is only created on disk, where the real
			// AddFolder also adds it to the project.
			string path = Path.Combine(folder, name);
			Directory.CreateDirectory(path);
			return new ProjectItemModel(project, path);
		}

		private string RelativePath(string fileName)
		{
			return project.RelativePath(fileName);
		}
	}

	public class ProjectItemModel
	{
		private readonly ProjectModel project;

		public ProjectItemModel(ProjectModel project, string path)
		{
			this.project = project;
			FullPath = path;
		}

		public string FullPath { get; private set; }

		public string Name
		{
			get { return Path.GetFileName(FullPath); }
		}

		public string Kind
		{
			get { return Directory.Exists(FullPath) ? "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" : "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}"; }
		}

		public short FileCount
		{
			// Always one file here, and get_FileNames ignores its index, where a real item reports
			// each of its files.
			get { return 1; }
		}

		public string get_FileNames(short index)
		{
			return FullPath;
		}

		public EnvDTE.Project ContainingProject
		{
			get { return project.Proxy; }
		}

		public ProjectItemsModel Collection
		{
			get { return new ProjectItemsModel(project, Path.GetDirectoryName(FullPath)); }
		}

		public ProjectItemsModel ProjectItems
		{
			get { return new ProjectItemsModel(project, FullPath); }
		}

		public WindowModel Open(string viewKind)
		{
			// viewKind is ignored and nothing is opened; only Activate makes the window the DTE's
			// active window.
			return new WindowModel(this);
		}

		public FileCodeModelModel FileCodeModel
		{
			get { return FullPath.EndsWith(".cs") ? FileCodeModelModel.For(FullPath) : null; }
		}

		public EnvDTE.Project SubProject
		{
			get { return null; }
		}

		public CollectionModel Properties
		{
			get
			{
				return new CollectionModel(typeof(EnvDTE.Property), new object[]
				{
					new PropertyModel("FullPath", FullPath + (Directory.Exists(FullPath) ? Path.DirectorySeparatorChar.ToString() : "")),
					new BuildActionModel(project, FullPath)
				});
			}
		}
	}

	public class BuildActionModel
	{
		private readonly ProjectModel project;
		private readonly string path;

		public BuildActionModel(ProjectModel project, string path)
		{
			this.project = project;
			this.path = path;
		}

		public string Name
		{
			get { return "BuildAction"; }
		}

		public object Value
		{
			// Anything not listed as an EmbeddedResource reads as 1 here, where the real property
			// also reports None (0) and Content (2).
			get { return project.Items("EmbeddedResource").Contains(project.RelativePath(path)) ? 3 : 1; }
			set { project.SetBuildAction(path, Convert.ToInt32(value)); }
		}
	}

	public class WindowModel
	{
		public WindowModel(ProjectItemModel item)
		{
			ProjectItem = item;
		}

		public ProjectItemModel ProjectItem { get; private set; }

		public string Caption
		{
			get { return ProjectItem.Name; }
		}

		public object Object
		{
			get { return null; }
		}

		public DocumentModel Document
		{
			get { return new DocumentModel(ProjectItem.FullPath); }
		}

		public void Activate()
		{
			DteModel dte = (DteModel)Dispatcher.ModelOf(ProjectItem.ContainingProject.DTE);
			dte.ActiveWindow = this;
		}
	}

	public class DocumentModel
	{
		public DocumentModel(string fullName)
		{
			FullName = fullName;
		}

		public string FullName { get; private set; }

		public string Name
		{
			get { return Path.GetFileName(FullName); }
		}
	}

	public class VsProjectModel
	{
		private readonly ProjectModel project;

		public VsProjectModel(ProjectModel project)
		{
			this.project = project;
		}

		public EnvDTE.Project Project
		{
			get { return project.Proxy; }
		}

		public ReferencesModel References
		{
			get { return new ReferencesModel(project); }
		}
	}

	public class ReferencesModel
	{
		private readonly ProjectModel project;

		public ReferencesModel(ProjectModel project)
		{
			this.project = project;
		}

		private List<object> All
		{
			get { return project.Items("Reference").Select(name => (object)new ReferenceModel(name, project.HintPath(name))).ToList(); }
		}

		public int Count
		{
			get { return All.Count; }
		}

		public object Item(object index)
		{
			return new CollectionModel(typeof(VSLangProj.Reference), All).Item(index);
		}

		public IEnumerator GetEnumerator()
		{
			return new CollectionModel(typeof(VSLangProj.Reference), All).GetEnumerator();
		}

		public ReferenceModel Add(string bstrPath)
		{
			project.AddItem("Reference", bstrPath);
			// bstrPath is written to the project file as given, and the returned reference has an
			// empty Path, where the real Add resolves the assembly and reports its path.
			return new ReferenceModel(bstrPath, null);
		}
	}

	public class ReferenceModel
	{
		/// <summary>
		/// The name is the assembly's simple name, even where the reference gives a full one.
		/// </summary>
		public ReferenceModel(string name, string path)
		{
			Name = name.Split(',')[0].Trim();
			Path = path ?? "";
		}

		public string Name { get; private set; }

		/// <summary>
		/// The assembly's file, from the reference's HintPath.
		/// </summary>
		public string Path { get; private set; }

	}

	/// <summary>
	/// A web site project's automation object: its top-level items, which App_Code is among.
	/// </summary>
	[StandsFor("IWebSiteProject", "VSWebSite")]
	public class WebSiteModel
	{
		private readonly ProjectModel project;

		public WebSiteModel(ProjectModel project)
		{
			this.project = project;
		}

		public EnvDTE.Project Project
		{
			get { return project.Proxy; }
		}

		public WebSiteItemsModel ProjectItems
		{
			get { return new WebSiteItemsModel(project); }
		}
	}

	public class WebSiteItemsModel
	{
		private readonly ProjectModel project;

		public WebSiteItemsModel(ProjectModel project)
		{
			this.project = project;
		}

		public int Count
		{
			get { return project.ProjectItems.Count; }
		}

		public WebSiteItemModel Item(int index)
		{
			return new WebSiteItemModel((ProjectItemModel)project.ProjectItems.Item(index));
		}

		public ProjectItemModel AddFolder(string name)
		{
			return project.ProjectItems.AddFolder(name, null);
		}
	}

	public class WebSiteItemModel
	{
		private readonly ProjectItemModel item;

		public WebSiteItemModel(ProjectItemModel item)
		{
			this.item = item;
		}

		public EnvDTE.ProjectItem ProjectItem
		{
			get { return Dispatcher.For<EnvDTE.ProjectItem>(item); }
		}
	}
}
