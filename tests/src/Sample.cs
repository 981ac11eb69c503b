/*
 * Supplies shared fixtures: one sample database server per test process, connection strings for
 * its users, a fresh solution folder per call, registry cleanup and a finder for visible controls.
 * Solution writes an App C# project with root namespace SampleApp, a Vb project with root
 * namespace VbApp and a Site folder holding only web.config, then wraps the folder in a DteModel.
 * Project selects one of these and resolves it to the IDE project object that the wizards take.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Data.Oracle;
using Ide;
using Microsoft.Win32;

namespace Tests
{
	/// <summary>
	/// The sample server and a solution folder of the tests' own: a C# project, a VB project and a
	/// web site.
	/// </summary>
	internal static class Sample
	{
		/// <summary>
		/// The server file is created once, on first use, from data/sample.sql next to the test
		/// binaries. It gets a unique temp name, so separate runs do not share a database.
		/// </summary>
		private static readonly Lazy<string> server = new Lazy<string>(() =>
		{
			string file = Path.Combine(Path.GetTempPath(), "tests-server-" + Guid.NewGuid().ToString("N") + ".db");
			OracleServer.Create(file, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.sql"));
			return file;
		});

		/// <summary>
		/// Only the user changes, and no password is given.
		/// </summary>
		public static string ConnectionString(string user = "HR")
		{
			return "Data Source=" + server.Value + ";User Id=" + user;
		}

		public static OracleConnection OpenConnection(string user = "HR")
		{
			OracleConnection connection = new OracleConnection(ConnectionString(user));
			connection.Open();
			return connection;
		}

		/// <summary>
		/// Each call gets a new, uniquely named folder, so tests that write generated files never
		/// see each other's output.
		/// </summary>
		public static DteModel Solution()
		{
			string folder = Path.Combine(Path.GetTempPath(), "tests-solution-" + Guid.NewGuid().ToString("N"));
			Write(Path.Combine(folder, "App", "App.csproj"), "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">"
				+ "<PropertyGroup><RootNamespace>SampleApp</RootNamespace></PropertyGroup><ItemGroup><Compile Include=\"Program.cs\" /></ItemGroup></Project>");
			Write(Path.Combine(folder, "App", "Program.cs"), "class Program { }");
			Write(Path.Combine(folder, "Vb", "Vb.vbproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><RootNamespace>VbApp</RootNamespace></PropertyGroup></Project>");
			Write(Path.Combine(folder, "Site", "web.config"), "<configuration />");
			return new DteModel(folder);
		}

		public static IIdeProject Project(DteModel ide, string name)
		{
			// Selects the project, then resolves it through GetCurrentProject. The designer host
			// and project name outputs are not used.
			ide.SelectedProject = ide.Project(name);
			System.ComponentModel.Design.IDesignerHost host;
			IIdeProject project;
			string projectName;
			VsIdeProject.GetCurrentProject((EnvDTE._DTE)ide.Dte, out host, out project, out projectName);
			return project;
		}

		/// <summary>
		/// Removes what the design-time tools and the tests keep in the registry; the database
		/// tools count as installed unless a test says otherwise.
		/// </summary>
		public static readonly Devart.Common.Addin.AddinInfo ProviderInfo = new Devart.Data.Oracle.Addin.OracleAddin(null).GetProviderInfo();

		/// <summary>
		/// Where setup records the components left out of the installation.
		/// </summary>
		public static readonly string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + ProviderInfo.ProviderName + " 9.6 Trial_is1";

		public static void ResetRegistry(bool toolsInstalled = true)
		{
			// Passing false lets each delete skip an absent key instead of throwing, so the reset
			// also works on a clean registry. When toolsInstalled is true, only the DbTools key is
			// recreated.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\Devart", false);
			foreach (string key in new[] { @"SOFTWARE\Devart", @"SOFTWARE\Microsoft\Help", @"SOFTWARE\Microsoft\MSHelp", @"SOFTWARE\Classes\htmlfile", UninstallKey })
				Registry.LocalMachine.DeleteSubKeyTree(key, false);
			if (toolsInstalled)
				Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Devart\DbTools\Oracle").Close();
		}

		public static void Write(string path, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
		}

		/// <summary>
		/// Searches depth-first in control order. A control that has the type, is visible and
		/// passes the optional filter wins before its own children are searched, and the result is
		/// null when nothing matches.
		/// </summary>
		public static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
		{
			foreach (Control control in parent.Controls)
			{
				T found = control as T;
				if (found != null && control.Visible && (match == null || match(found)))
					return found;
				found = Find(control, match);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
