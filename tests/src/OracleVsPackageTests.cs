/*
 * Drives the Oracle Visual Studio package against an in-memory IDE model and registry. Each test
 * resets the registry and builds a Session, which sites a fresh package on the model's services
 * and looks up its menu commands. The test then invokes commands or broadcasts shell events and
 * checks the resulting windows, toolbox, help topics, files and registry values. Registry contents
 * decide which commands are visible, which help viewer is used and whether the download offer
 * appears. Windows opened by commands are captured with WinFormsDriver, and small shell scripts
 * record the arguments of launched processes.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Data.Oracle.Vs;
using Devart.Data.Oracle.Vs.DDEX;
using Devart.Data.Oracle.Wizards;
using Ide;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
	public class OracleVsPackageTests
	{
		/// <summary>
		/// Clears a static designer setting that tests share and adds the tool window that command
		/// 0x0200 is expected to show. It then sites the package and fetches its command service.
		/// </summary>
		private class Session
		{
			public readonly DteModel Ide = Sample.Solution();
			public readonly OracleDataProviderPackage Package = new OracleDataProviderPackage();
			public IMenuCommandService Commands;

			public Session()
			{
				Devart.Data.Linq.Provider.DataProvider.Designer = null;
				Ide.UIShell.ToolWindows.Add(new Guid("74628d84-f8f6-41ba-aef2-7aeea57b3267"));
				Package.SetSite(Ide.Services);
				Commands = (IMenuCommandService)((IServiceProvider)Package).GetService(typeof(IMenuCommandService));
			}

			public MenuCommand Command(int id)
			{
				return Commands.FindCommand(new CommandID(PackageIdentifiers.PackageGuid, id));
			}

			/// <summary>
			/// Invokes a command and returns the text of the window it opens.
			/// </summary>
			public string Open(int id, Func<Form, bool> match = null)
			{
				// Invokes the command while WinFormsDriver watches for shown forms. The match
				// delegate picks which form's text is returned; when it is null, any form is
				// accepted.
				return WinFormsDriver.WhileShown(() => Command(id).Invoke(), form => match == null || match(form) ? WinFormsDriver.AllText(form) : null);
			}

			/// <summary>
			/// Broadcasting while the shell is still a zombie adds nothing, as the toolbox test
			/// shows, so the flag is cleared first.
			/// </summary>
			public void StartUp()
			{
				Ide.Shell.Zombie = false;
				Ide.Shell.Broadcast(0x0015);
			}
		}

		[Fact]
		public void CommandsAreRegisteredWithTheirVisibilityRules()
		{
			Sample.ResetRegistry(toolsInstalled: false);
			Session session = new Session();
			// With the tools not installed, these fourteen ids are visible and 0x0600 is hidden.
			Assert.All(new[] { 0x0100, 0x0200, 0x0300, 0x0400, 0x0500, 0x0700, 0x0800, 0x0900, 0x1000, 0x1100, 0x1200, 0x1300, 40976, 40992 },
				id => Assert.True(session.Command(id).Visible, id.ToString("X")));
			Assert.False(session.Command(0x0600).Visible);

			// Monitor installed, tools installed, help files deselected at setup.
			string monitor = Path.GetTempFileName();
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Devart\DbMonitor").SetValue("Location", monitor);
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Devart\DbTools\Oracle").Close();
			Registry.LocalMachine.CreateSubKey(Sample.UninstallKey).SetValue("Inno Setup: Deselected Components", "samples,HelpFiles");
			// A new Session is built after writing the keys, and there the rules change: 0x0600
			// becomes visible and three other commands become hidden.
			session = new Session();
			Assert.True(session.Command(0x0600).Visible);
			Assert.False(session.Command(0x0800).Visible);
			Assert.False(session.Command(0x0900).Visible);
			Assert.False(session.Command(0x0100).Visible);
		}

		[Fact]
		public void AboutBoxDetailsAndFactoryService()
		{
			Sample.ResetRegistry();
			Session session = new Session();
			IVsInstalledProduct product = session.Package;
			string name, details, id;
			product.OfficialName(out name);
			product.ProductDetails(out details);
			product.ProductID(out id);
			Assert.Equal("Devart " + Sample.ProviderInfo.ProviderName, name);
			Assert.StartsWith(name + "\r\nCopyright", details);
			Assert.Equal("9.6.540.0", id);
			Assert.IsType<OracleProviderObjectFactory>(((IServiceProvider)session.Package).GetService(typeof(OracleProviderObjectFactory)));
		}

		[Fact]
		public void StartUpAddsToolboxItemsOnceAndHooksBuildEvents()
		{
			Sample.ResetRegistry();
			Session session = new Session();
			// App references the Oracle LINQ assembly and Vb references another provider's, so
			// only App should get a license file.
			session.Ide.Project("App").AddItem("Reference", "Devart.Data.Oracle.Linq, Version=4.9.1000.0");
			session.Ide.Project("Vb").AddItem("Reference", "Devart.Data.PostgreSql.Linq");
			session.Ide.Shell.Broadcast(0x0015);
			Assert.Empty(session.Ide.Toolbox.Items);

			session.StartUp();
			// Six items are added in this order, all in the "Oracle Data" tab, with the data-link
			// item last, and that tab is left selected.
			Assert.Equal(new[] { "OracleConnection", "OracleCommand", "OracleDataAdapter", "OracleCommandBuilder", "OracleDataSet", "DataLink" },
				session.Ide.Toolbox.Items.Select(item => item.Value.DisplayName));
			Assert.All(session.Ide.Toolbox.Items, item => Assert.Equal("Oracle Data", item.Key));
			Assert.IsType<Devart.Data.Design.DataLinkToolboxItem>(session.Ide.Toolbox.Items.Last().Value);
			Assert.Equal("Oracle Data", session.Ide.Toolbox.SelectedCategory);

			// Beginning a solution build writes licenses.licx with the LINQ provider's type name
			// and adds it to the project file as an embedded resource; Vb gets no file.
			session.Ide.BuildEvents.BeginBuild(EnvDTE.vsBuildScope.vsBuildScopeSolution, EnvDTE.vsBuildAction.vsBuildActionBuild);
			string app = session.Ide.Project("App").Folder;
			Assert.Equal("Devart.Data.Oracle.Linq.Provider.OracleDataProvider, Devart.Data.Oracle.Linq", File.ReadAllText(Path.Combine(app, "licenses.licx")));
			Assert.Contains("<EmbeddedResource Include=\"licenses.licx\" />", File.ReadAllText(session.Ide.Project("App").File));
			Assert.False(File.Exists(Path.Combine(session.Ide.Project("Vb").Folder, "licenses.licx")));

			// Even with a fresh IDE model, a second start-up that does not reset the registry adds
			// no toolbox items.
			Session next = new Session();
			next.StartUp();
			Assert.Empty(next.Ide.Toolbox.Items);
		}

		/// <summary>
		/// The provider's add-in with two components of an assembly that cannot be loaded listed
		/// first.
		/// </summary>
		private class MissingAssemblyAddin : Devart.Data.Oracle.Addin.OracleAddin
		{
			public MissingAssemblyAddin(EnvDTE._DTE dte)
				: base(dte)
			{
			}

			/// <summary>
			/// Places two type names from an assembly that does not exist ahead of the real toolbox
			/// types.
			/// </summary>
			internal override Devart.Common.Addin.AddinInfo GetProviderInfo()
			{
				Devart.Common.Addin.AddinInfo info = base.GetProviderInfo();
				info.ToolboxItemTypes = new[] { "Missing.First, Missing.Assembly", "Missing.Second, Missing.Assembly" }.Concat(info.ToolboxItemTypes).ToArray();
				return info;
			}
		}

		[Fact]
		public void ToolboxItemsSkipAnAssemblyThatCannotBeLoaded()
		{
			Sample.ResetRegistry();
			DteModel ide = Sample.Solution();
			var uiService = (System.Windows.Forms.Design.IUIService)ide.Services.GetService(typeof(System.Windows.Forms.Design.IUIService));
			// Loading shows no window, yet the six real items are still added, so the unresolvable
			// types are skipped without a dialog.
			Assert.Null(WinFormsDriver.WhileShown(() => new MissingAssemblyAddin((EnvDTE._DTE)ide.Dte).OnLoad(uiService), WinFormsDriver.AllText));
			Assert.Equal(6, ide.Toolbox.Items.Count);
		}

		[Fact]
		public void LicenseFileKeepsItsLinesAndDesignerReferenceGetsVersions()
		{
			Sample.ResetRegistry();
			Session session = new Session();
			session.Ide.Project("App").AddItem("Reference", "Devart.Data.Oracle.Linq");
			string properties = Path.Combine(session.Ide.Project("App").Folder, "Properties");
			// App already has a license file under Properties, holding another line and trailing
			// blank lines; Vb references the general LINQ assembly.
			Sample.Write(Path.Combine(properties, "licenses.licx"), "Other.Component, Other\r\n\r\n");
			session.Ide.Project("Vb").AddItem("Reference", "Devart.Data.Linq");
			session.StartUp();
			session.Ide.BuildEvents.BeginBuild(EnvDTE.vsBuildScope.vsBuildScopeSolution, EnvDTE.vsBuildAction.vsBuildActionBuild);

			// The existing line is kept, the blank lines are dropped and the provider line is
			// appended to the file under Properties.
			Assert.Equal("Other.Component, Other\r\nDevart.Data.Oracle.Linq.Provider.OracleDataProvider, Devart.Data.Oracle.Linq",
				File.ReadAllText(Path.Combine(properties, "licenses.licx")));
			// Vb's file gets the fully qualified name, with version, culture and public key token.
			Assert.Equal("Devart.Data.Oracle.Linq.Provider.OracleDataProvider, Devart.Data.Oracle.Linq, Version=4.9.1000.0, Culture=neutral, PublicKeyToken=09AF7300EEC23701",
				File.ReadAllText(Path.Combine(session.Ide.Project("Vb").Folder, "licenses.licx")));
		}

		[Fact]
		public void HelpFollowsTheHelpModeFound()
		{
			Sample.ResetRegistry();
			Session session = new Session();
			// With only MSHelp 2.0 present, the first invoke opens an ms-help topic. Adding Help
			// v1.0 makes the second invoke an ms-xhelp F1 query. Adding Help v2.3 with an AppRoot
			// and a product entry makes the third launch HlpViewer.exe from that root.
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\MSHelp\2.0").Close();
			session.Command(0x0100).Invoke();
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Help\v1.0").Close();
			session.Command(0x0100).Invoke();
			Assert.Equal("ms-help://Devart.Data.Oracle/dcOracle/Overview.html", session.Ide.Help.Topics[0]);
			Assert.StartsWith("ms-xhelp:///?method=f1&query=devart.", session.Ide.Help.Topics[1]);
			Assert.EndsWith(".Oracle&product=vs&productversion=100&locale=en-us", session.Ide.Help.Topics[1]);

			string viewer = Path.Combine(Path.GetTempPath(), "viewer-" + Guid.NewGuid().ToString("N"));
			string calls = Path.Combine(viewer, "calls.txt");
			// The viewer is a shell script that writes its arguments to calls.txt, made executable
			// with chmod, so the launched command line can be read back.
			Sample.Write(Path.Combine(viewer, "HlpViewer.exe"), "#!/bin/sh\necho \"$@\" > " + calls + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(viewer, "HlpViewer.exe")).WaitForExit();
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Help\v2.3").SetValue("AppRoot", viewer);
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Help\v2.3\Products\" + Sample.ProviderInfo.ProviderName + "\\" + Sample.ProviderInfo.DocumentationTitle).Close();
			session.Command(0x0100).Invoke();
			string arguments = WaitForText(calls);
			Assert.StartsWith("/catalogName VisualStudio15 /helpQuery method=f1&query=devart.", arguments);
			Assert.EndsWith(".Oracle&locale=en-us", arguments);
		}

		/// <summary>
		/// Polls up to 100 times at 50 ms, about five seconds, for a file written by a launched
		/// process, then reads and trims it. If the file never appears, ReadAllText throws.
		/// </summary>
		private static string WaitForText(string file)
		{
			for (int i = 0; i < 100 && !File.Exists(file); i++)
				System.Threading.Thread.Sleep(50);
			return File.ReadAllText(file).Trim();
		}

		[Fact]
		public void WebsiteAndFeedbackGoThroughTheBrowserCommand()
		{
			Sample.ResetRegistry();
			string browser = Path.Combine(Path.GetTempPath(), "browser-" + Guid.NewGuid().ToString("N"));
			Sample.Write(Path.Combine(browser, "open.sh"), "#!/bin/sh\necho \"$@\" >> " + Path.Combine(browser, "opened.txt") + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(browser, "open.sh")).WaitForExit();
			// Points the htmlfile open command at a script that appends its arguments to a file.
			// %1 is replaced by the URL after --new, so the browser launch can be checked.
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Classes\htmlfile\shell\open\command").SetValue("", "\"" + Path.Combine(browser, "open.sh") + "\" --new %1");
			Session session = new Session();
			session.Command(0x0700).Invoke();
			Assert.Equal("--new http://www.vendor.example", WaitForText(Path.Combine(browser, "opened.txt")));
		}

		[Fact]
		public void CommandsOpenTheirWindows()
		{
			Sample.ResetRegistry();
			Session session = new Session();
			session.Command(0x0200).Invoke();
			// Command 0x0200 shows the tool window registered in the Session constructor.
			Assert.Equal(new[] { new Guid("74628d84-f8f6-41ba-aef2-7aeea57b3267") }, session.Ide.UIShell.Shown);
			Assert.Contains("IDE version 17.0", session.Open(0x1100));
			Assert.Contains("could not be activated", session.Open(0x1200));
			Assert.Contains("DataSet wizard was started for project App", session.Open(0x0300));
			Assert.Contains("upgrade wizard was started for project App", session.Open(0x0400));
			Assert.Contains("LINQ upgrade wizard was started", session.Open(0x1300));
			// Where a command can show more than one form, match picks the wizard's form by its
			// type.
			Assert.Contains("Oracle Objects Wizard - App", session.Open(40976, form => form is GeneratorOptions));
			Assert.Contains("Oracle Package Wizard - App", session.Open(40992, form => form is OracleWizard));
			Assert.Contains("Migration Wizard", session.Open(0x0500, form => form is OracleMigrationWizard));

			// With no selected project, the wizard command shows an error message instead of the
			// wizard.
			session.Ide.SelectedProject = null;
			Assert.Contains("Unable to start wizard. No project selected.", session.Open(40976));
		}

		[Fact]
		public void DownloadOfferIsShownUntilSuppressedOrNotDue()
		{
			Sample.ResetRegistry(toolsInstalled: false);
			Session session = new Session();
			// With the tools not installed, start-up shows the download offer. Ticking its check
			// box before it closes stores "1" under DbToolsOracleDontShowAddIn for the current
			// user.
			string offer = WinFormsDriver.WhileShown(session.StartUp, form =>
			{
				if (!(form is DownloadDialog))
					return null;
				Sample.Find<CheckBox>(form).Checked = true;
				return WinFormsDriver.AllText(form);
			});
			Assert.Contains("Database tools for Oracle", offer);
			Assert.Equal("1", Registry.CurrentUser.OpenSubKey(@"Software\Devart\DbTools").GetValue("DbToolsOracleDontShowAddIn"));

			// After deleting the provider's current-user key, a new start-up shows no form at all.
			Registry.CurrentUser.DeleteSubKeyTree(Sample.ProviderInfo.RegistryPath, false);
			Assert.Null(WinFormsDriver.WhileShown(new Session().StartUp, form => WinFormsDriver.AllText(form)));
		}

		[Fact]
		public void ActiveDocumentAndWindowNames()
		{
			Sample.ResetRegistry();
			Session session = new Session();
			// Returns null when no window is active. Once one is active, both the document name
			// and the window name resolve to the full path of that project item's file.
			Assert.Null(OracleDataProviderPackage.GetActiveDocumentFullName());
			string program = Path.Combine(session.Ide.Project("App").Folder, "Program.cs");
			session.Ide.ActiveWindow = new WindowModel(new ProjectItemModel(session.Ide.Project("App"), program));
			Assert.Equal(program, OracleDataProviderPackage.GetActiveDocumentFullName());
			Assert.Equal(program, OracleDataProviderPackage.GetActiveWindowFullName());
		}
	}
}
