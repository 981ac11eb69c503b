/*
 * Exercises the IDE side of the model designer against files written to fresh temporary folders.
 * Reference tests point ProvidersManager.ProvidersFolder at a tree of copied assemblies and check
 * which references and assembly names a model needs. Solution tests write a small solution, wrap
 * it in DteModel and drive SolutionStructureProvider, answering its folder dialog through
 * WinFormsDriver. The last tests open the options pages and run VsModelRefactoringHelper over two
 * source files, comparing the rewritten text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.EntityDeveloper.Vs;
using Devart.Shell.Controls;
using EntityDeveloper;
using EntityDeveloper.Dialogs;
using EntityDeveloper.EntityFramework;
using EntityDeveloper.TemplateEngine;
using Ide;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Devart.EntityDeveloper.Vs builds paths with backslashes; the tests run with MONO_IOMAP=all, as .ci/run sets.
	/// </summary>
	public class EntityDeveloperVsTests
	{
		/// <summary>
		/// Every provider assembly and hint-path library below is a copy of this file, so the name
		/// read back from any of them is this assembly's, which the reference test expects to be
		/// EntityDeveloper.
		/// </summary>
		private static readonly string StubAssembly = typeof(EntityContextModel).Assembly.Location;

		/// <summary>
		/// Builds a new providers tree under a unique GUID-named folder and makes it the global
		/// ProvidersFolder, returning its path. Oracle gets an EF6 provider assembly plus an
		/// unrelated dll, MySQL only an EF4 one, and PostgreSQL's EF6 folder holds just a text
		/// file.
		/// </summary>
		private static string ProvidersFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "providers-" + Guid.NewGuid().ToString("N"));
			foreach (string file in new[] { @"Devart.Data.Oracle/Entity/EF6/Devart.Data.Oracle.Entity.EF6.dll", @"Devart.Data.Oracle/Entity/EF6/Other.dll",
				@"Devart.Data.MySql/Entity/EF4/Devart.Data.MySql.Entity.EF4.dll", @"Devart.Data.PostgreSql/Entity/EF6/Readme.txt" })
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
				File.Copy(StubAssembly, Path.Combine(folder, file));
			}
			return ProvidersManager.ProvidersFolder = folder;
		}

		/// <summary>
		/// A null connection provider leaves Connection unset, while an empty string still creates
		/// a ModelConnection whose ProviderName is empty.
		/// </summary>
		private static EntityContextModel Model(string connectionProvider, string targetProvider, EntityFrameworkVersion version)
		{
			EntityContextModel model = new EntityContextModel();
			if (connectionProvider != null)
				model.Connection = new ModelConnection { ProviderName = connectionProvider };
			model.Settings.ModelFirstSettings.TargetProviderName = targetProvider;
			model.Settings.EntityFrameworkVersion = version;
			return model;
		}

		[Fact]
		public void ModelReferencesFollowTheProviderAndEfVersion()
		{
			string folder = ProvidersFolder();
			// With a connection provider set, its name decides the result over the target: Oracle
			// under EF6 yields the two base assembly names and the full path of the EF6 assembly
			// found in the tree.
			Assert.Equal(new[] { "Devart.Data", "Devart.Data.Oracle", Path.Combine(folder, "Devart.Data.Oracle/Entity/EF6/Devart.Data.Oracle.Entity.EF6.dll") },
				EntityProviderProjectReferences.GetModelReferences(Model("Devart.Data.Oracle", "Devart.Data.MySql", EntityFrameworkVersion.EF6)));
			// With an empty connection provider name, three references still come back under EF5,
			// though the MySQL folder holds only an EF4 assembly.
			Assert.Equal(3, EntityProviderProjectReferences.GetModelReferences(Model("", "Devart.Data.MySql", EntityFrameworkVersion.EF5)).Count);
			// Oracle under EF5 with no target gives no references, PostgreSQL under EF6 gives its
			// two assembly names with no path, and a provider outside the tree gives none.
			Assert.Empty(EntityProviderProjectReferences.GetModelReferences(Model("Devart.Data.Oracle", null, EntityFrameworkVersion.EF5)));
			Assert.Equal(new[] { "Devart.Data", "Devart.Data.PostgreSql" }, EntityProviderProjectReferences.GetModelReferences(Model("Devart.Data.PostgreSql", null, EntityFrameworkVersion.EF6)));
			Assert.Empty(EntityProviderProjectReferences.GetModelReferences(Model("System.Data.SqlClient", null, EntityFrameworkVersion.EF6)));
		}

		[Fact]
		public void ProviderAssemblyAndServicesClassNames()
		{
			ProvidersFolder();
			// When the tree holds the provider's assembly for that EF version, the name is read
			// from the file, here the copied assembly's full display name; otherwise a plain name
			// is built.
			Assert.Equal(AssemblyName.GetAssemblyName(StubAssembly).FullName, EntityProviderProjectReferences.GetDevartProviderAssemblyName("Devart.Data.Oracle", EntityFrameworkVersion.EF6));
			// PostgreSQL maps EF5 to its EF4 assembly name while Oracle keeps EF5, so the mapping
			// differs by provider.
			Assert.Equal("Devart.Data.PostgreSql.Entity.EF4", EntityProviderProjectReferences.GetDevartProviderAssemblyName("Devart.Data.PostgreSql", EntityFrameworkVersion.EF5));
			Assert.Equal("Devart.Data.Oracle.Entity.EF5", EntityProviderProjectReferences.GetDevartProviderAssemblyName("Devart.Data.Oracle", EntityFrameworkVersion.EF5));
			Assert.Equal("Devart.Data.PostgreSql.Entity.PgSqlEntityProviderServices", EntityProviderProjectReferences.GetDevartEntityProviderServiceClass("Devart.Data.PostgreSql"));
			Assert.Equal("Devart.Data.Oracle.Entity.OracleEntityProviderServices", EntityProviderProjectReferences.GetDevartEntityProviderServiceClass("Devart.Data.Oracle"));
			// Provider names are matched case-sensitively: a lower-cased name is rejected with
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => EntityProviderProjectReferences.GetDevartEntityProviderServiceClass("devart.data.oracle"));
		}

		/// <summary>
		/// A solution file with a solution folder Libs holding project Data (folders Models\Generated),
		/// and a project App with a reference, a model file and an App.config; a .NET 8 project Core.
		/// </summary>
		private static DteModel Solution()
		{
			string folder = Path.Combine(Path.GetTempPath(), "designer-" + Guid.NewGuid().ToString("N"));
			// Libs is a solution folder whose path is its own name; the NestedProjects section
			// puts Data, id ending 0B, under Libs, id ending 0A, giving the tree the picker test
			// walks.
			Sample.Write(Path.Combine(folder, "All.sln"), "Project(\"{2150E333-8FDC-42A3-9474-1A3956D46DE8}\") = \"Libs\", \"Libs\", \"{00000000-0000-0000-0000-00000000000A}\"\nEndProject\n"
				+ "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Data\", \"Data\\Data.csproj\", \"{00000000-0000-0000-0000-00000000000B}\"\nEndProject\n"
				+ "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"App\\App.csproj\", \"{00000000-0000-0000-0000-00000000000C}\"\nEndProject\n"
				+ "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Core\", \"Core\\Core.csproj\", \"{00000000-0000-0000-0000-00000000000D}\"\nEndProject\n"
				+ "Global\n\tGlobalSection(NestedProjects) = preSolution\n\t\t{00000000-0000-0000-0000-00000000000B} = {00000000-0000-0000-0000-00000000000A}\n\tEndGlobalSection\nEndGlobal\n");
			Sample.Write(Path.Combine(folder, "Data", "Data.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
			Sample.Write(Path.Combine(folder, "Data", "Models", "Generated", "Order.cs"), "class Order { }");
			// App references Designer.Core through a hint path relative to the project folder, and
			// Missing with neither hint path nor file.
			Sample.Write(Path.Combine(folder, "App", "App.csproj"), "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup>"
				+ "<Reference Include=\"Designer.Core\"><HintPath>lib\\Designer.Core.dll</HintPath></Reference><Reference Include=\"Missing\" /></ItemGroup></Project>");
			Directory.CreateDirectory(Path.Combine(folder, "App", "lib"));
			File.Copy(StubAssembly, Path.Combine(folder, "App", "lib", "Designer.Core.dll"));
			Sample.Write(Path.Combine(folder, "App", "Models", "Shop.edml"), "<model />");
			Sample.Write(Path.Combine(folder, "Core", "Core.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net8.0</TargetFramework></PropertyGroup></Project>");
			return new DteModel(folder);
		}

		/// <summary>
		/// Runs GetSolution while answering its dialog: the callback returns null for any other
		/// form, walks from the first root node through the given node texts, selects the last and
		/// clicks OK; Single throws if a name is absent or repeated.
		/// </summary>
		private static OutputInfo Pick(DteModel ide, params string[] path)
		{
			OutputInfo output = new OutputInfo();
			bool result = true;
			WinFormsDriver.WhileShown(() => result = new SolutionStructureProvider(ide.Dte).GetSolution(output), form =>
			{
				if (!(form is SelectProjectFolderForm))
					return null;
				TreeView tree = Sample.Find<TreeView>(form);
				TreeNode node = tree.Nodes[0];
				foreach (string name in path)
					node = node.Nodes.Cast<TreeNode>().Single(child => child.Text == name);
				tree.SelectedNode = node;
				Sample.Find<Button>(form, button => button.Text == "OK").PerformClick();
				return "";
			});
			// GetSolution is expected to return false even after OK; the choice is read from the
			// filled OutputInfo.
			Assert.False(result);
			return output;
		}

		[Fact]
		public void OutputPickerGivesTheProjectOrNestedFolder()
		{
			DteModel ide = Solution();
			OutputInfo folder = Pick(ide, "Libs", "Data", "Models", "Generated");
			// A nested folder comes back relative to its project and joined with a backslash, and
			// the solution folder Libs is left out.
			Assert.Equal(new[] { "Data", "Models\\Generated" }, new[] { folder.Project, folder.ProjectFolder });
			OutputInfo project = Pick(ide, "App");
			Assert.Equal(new[] { "App", "" }, new[] { project.Project, project.ProjectFolder });
		}

		[Fact]
		public void ProjectQuestionsComeFromTheActiveProject()
		{
			DteModel ide = Solution();
			// The provider is created once, yet every query answers for the project selected at
			// the time of the call.
			ide.SelectedProject = ide.Project("App");
			SolutionStructureProvider provider = new SolutionStructureProvider(ide.Dte);
			string library = Path.Combine(ide.Project("App").Folder, "lib", "Designer.Core.dll");
			Assert.Equal(library, provider.GetReferencedAssemblyPath("Designer.Core"));
			// The upper-cased full name of the copied file finds the same path though the
			// reference is included as Designer.Core, so lookup also matches the file's own
			// assembly name, ignoring case.
			Assert.Equal(library, provider.GetReferencedAssemblyPath(AssemblyName.GetAssemblyName(StubAssembly).FullName.ToUpperInvariant()));
			Assert.Equal("EntityDeveloper", provider.ResolveReferencedAssembly("Designer.Core").GetName().Name);
			Assert.Null(provider.ResolveReferencedAssembly("Missing"));
			Assert.Equal(Path.Combine(ide.Project("App").Folder, "App.config"), provider.GetConfigurationFile());
			Assert.Equal(ide.Project("App").Folder, provider.GetModelProjectDirectory(Path.Combine(ide.Project("App").Folder, "Models", "Shop.edml")));
			Assert.Equal(ide.Project("App").Folder, provider.GetModelProjectDirectory("Other.edml"));
			Assert.False(provider.IsNetCoreProject());
			ide.SelectedProject = ide.Project("Core");
			Assert.True(provider.IsNetCoreProject());
			ide.SelectedProject = null;
			Assert.Null(provider.GetConfigurationFile());
			Assert.Equal("", provider.GetModelProjectDirectory("Other.edml"));
		}

		[Fact]
		public void OptionsPagesCreateTheirControlsAndStayOpenOnAValidationError()
		{
			Assert.Equal(new[] { "GeneralOptions", "NHibernateOptions", "OracleOptions" },
				new VsDialogPageEx[] { new VsGeneralOptionsPage(), new VsNhibernateOptionsPage(), new VsOracleOptionsPage() }.Select(page => ((BaseOptionsControl)page.GetWindow()).Name));
			VsOracleOptionsPage oracle = new VsOracleOptionsPage();
			Control control = (Control)oracle.GetWindow();
			// Leaving the page with its initial values succeeds; after a non-numeric length it
			// must show an error and stay open.
			Assert.True(oracle.Deactivate());
			control.Controls["edLength"].Text = "many";
			bool closed = true;
			// Deactivate shows a message while it runs, so it is called under WinFormsDriver,
			// whose callback collects every text of that form.
			string error = WinFormsDriver.WhileShown(() => closed = oracle.Deactivate(), form => WinFormsDriver.AllText(form));
			Assert.False(closed);
			Assert.Contains("whole number from 1 to 128", error);
		}

		[Fact]
		public void RefactoringRenamesInTheGeneratedFileOnly()
		{
			DteModel ide = Sample.Solution();
			string file = Path.Combine(ide.Project("App").Folder, "Model.cs");
			Sample.Write(file, "using System;\nnamespace Shop.Model\n{\n  public enum Status { Open, Closed }\n  public class Order\n  {\n    public int Id { get; set; }\n"
				+ "    public Status State { get; set; }\n    public override string ToString() { return \"Order \" + this.Id + (State == Status.Open ? \"\" : \"!\"); }\n  }\n"
				+ "  public class Customer { public int Id { get; set; } }\n}\n");
			string kinds = Path.Combine(ide.Project("App").Folder, "Kinds.cs");
			Sample.Write(kinds, "namespace Shop.Kinds\n{\n  public enum Kind { Small, Large }\n}\n");
			EnvDTE.ProjectItem item = (EnvDTE.ProjectItem)ide.Project("App").Proxy.ProjectItems.Item("Model.cs");
			EnvDTE.ProjectItem kindsItem = (EnvDTE.ProjectItem)ide.Project("App").Proxy.ProjectItems.Item("Kinds.cs");
			// A member's ParentName names its type by the new name, as Id under PurchaseOrder
			// shows, and a namespace entry names a type inside it; the entry for Missing matches
			// nothing and must not fail.
			VsModelRefactoringHelper.Refactoring(new List<EnvDTE.ProjectItem> { item, kindsItem }, new List<RefactoringCodeObject>
			{
				new RefactoringCodeObject { Kind = RefactoringCodeKind.EnumName, Name = "Kind", NewName = "Size" },
				new RefactoringCodeObject { Kind = RefactoringCodeKind.Namespace, Name = "Shop.Kinds", NewName = "Shop.Sizes", ParentName = "Size" },
				new RefactoringCodeObject { Kind = RefactoringCodeKind.ClassName, Name = "Order", NewName = "PurchaseOrder" },
				new RefactoringCodeObject { Kind = RefactoringCodeKind.PropertyName, Name = "Id", NewName = "OrderId", ParentName = "PurchaseOrder" },
				new RefactoringCodeObject { Kind = RefactoringCodeKind.Namespace, Name = "Shop.Model", NewName = "Shop.Data", ParentName = "PurchaseOrder" },
				new RefactoringCodeObject { Kind = RefactoringCodeKind.EnumMemberName, Name = "Open", NewName = "Pending", ParentName = "Status" },
				new RefactoringCodeObject { Kind = RefactoringCodeKind.EnumName, Name = "Missing", NewName = "Gone" }
			});
			// Uses inside ToString are rewritten with their declarations, while the string literal
			// and Customer's own Id stay unchanged.
			Assert.Equal("using System;\nnamespace Shop.Data\n{\n  public enum Status { Pending, Closed }\n  public class PurchaseOrder\n  {\n    public int OrderId { get; set; }\n"
				+ "    public Status State { get; set; }\n    public override string ToString() { return \"Order \" + this.OrderId + (State == Status.Pending ? \"\" : \"!\"); }\n  }\n"
				+ "  public class Customer { public int Id { get; set; } }\n}\n", File.ReadAllText(file));
			Assert.Equal("namespace Shop.Sizes\n{\n  public enum Size { Small, Large }\n}\n", File.ReadAllText(kinds));
			// A null element yields false rather than an exception.
			Assert.False(VsModelRefactoringHelper.RenameElement(null, "X"));
		}
	}
}
