/*
 * Tests the migration wizard that rewrites code written against other Oracle client libraries to
 * use Devart.Data.Oracle. Legacy builds a fresh solution with a Legacy project. That project holds
 * one C# or VB file per client library, a file with no client code and a client file under obj,
 * and Legacy selects it in the IDE model. Each test opens the wizard on that model and pages
 * through it with ButtonNext. It then checks the rewritten files, the project file, and any report
 * or message the wizard showed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Common.Wizards;
using Devart.Data.Oracle.Wizards;
using Ide;
using Xunit;

namespace Tests
{
	public class OracleVsWizardTests
	{
		/// <summary>
		/// All files are written before the DteModel is created, and then the Legacy project is
		/// selected so the wizard works on it.
		/// </summary>
		private static DteModel Legacy()
		{
			DteModel solution = Sample.Solution();
			string folder = Path.Combine(solution.FullName, "Legacy");
			Sample.Write(Path.Combine(folder, "Legacy.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\" />");
			// The quoted OracleType.DateTime is text inside a string literal, which conversion is
			// expected to leave alone.
			Sample.Write(Path.Combine(folder, "MsClient.cs"), "using System.Data.OracleClient;\nclass A { void M() { OracleCommand c = new OracleCommand();"
				+ " c.Parameters.Add(\"p\", OracleType.DateTime); string s = \"OracleType.DateTime\"; } }\n");
			Sample.Write(Path.Combine(folder, "Data", "Odp.cs"), "using Oracle.DataAccess.Client;\nusing Oracle.DataAccess.Types;\nclass B { void M() {"
				+ " var p = new Oracle.DataAccess.Client.OracleParameter(\"p\", OracleDbType.Varchar2); OracleRefCursor r = null; } }\n");
			Sample.Write(Path.Combine(folder, "Managed.vb"), "Imports Oracle.ManagedDataAccess.Client\nClass C\n  Sub M()\n    Dim p As New OracleParameter(\"p\", OracleDbType.NVarchar2)\n  End Sub\nEnd Class\n");
			Sample.Write(Path.Combine(folder, "Untouched.cs"), "class D { }\n");
			// A file using the old client under obj is expected to stay unconverted.
			Sample.Write(Path.Combine(folder, "obj", "Generated.cs"), "using System.Data.OracleClient;\n");
			DteModel ide = new DteModel(solution.FullName);
			ide.SelectedProject = ide.Project("Legacy");
			return ide;
		}

		/// <summary>
		/// Code page 1252 writes a non-UTF-8 file, and its bytes, including the accented letter,
		/// must come through conversion unchanged.
		/// </summary>
		private static readonly System.Text.Encoding Ansi = System.Text.Encoding.GetEncoding(1252);

		private static string Read(DteModel ide, string file)
		{
			return File.ReadAllText(Path.Combine(ide.Project("Legacy").Folder, file));
		}

		[Fact]
		public void MigrationWizardRewritesEachClientsCode()
		{
			DteModel ide = Legacy();
			File.WriteAllText(Path.Combine(ide.Project("Legacy").Folder, "Ansi.cs"), "using System.Data.OracleClient;\n// Café\n", Ansi);
			// Creates a symbolic link to a file that does not exist, so reading Broken.cs fails.
			// This step needs the ln command.
			System.Diagnostics.Process.Start("ln", "-s missing.cs " + Path.Combine(ide.Project("Legacy").Folder, "Broken.cs")).WaitForExit();
			string report;
			using (OracleMigrationWizard wizard = new OracleMigrationWizard(ide.Dte))
			{
				wizard.Show();
				wizard.ButtonNext.PerformClick();
				wizard.ButtonNext.PerformClick();
				Assert.IsType<FinishPage>(wizard.CurrentPage);
				// Four files convert (MsClient.cs, Data/Odp.cs, Managed.vb and Ansi.cs), and
				// Broken.cs is the one error. The files with no client code are not counted, and
				// Cancel is disabled on the finish page.
				Assert.Contains("4 files were successfully converted.\r\n1 errors encountered.", WinFormsDriver.AllText(wizard.CurrentPage));
				Assert.False(wizard.ButtonCancel.Enabled);
				Sample.Find<CheckBox>(wizard.CurrentPage).Checked = true;
				// Checking the box makes the last Next show a report form, whose text the probe
				// reads.
				report = WinFormsDriver.WhileShown(() => wizard.ButtonNext.PerformClick(), form => form != wizard ? WinFormsDriver.AllText(form) : null);
			}

			// OracleType.DateTime in code becomes OracleDbType.Date, while the same words inside
			// the string literal stay as they were.
			Assert.Equal("using Devart.Data.Oracle;\nclass A { void M() { OracleCommand c = new OracleCommand(); c.Parameters.Add(\"p\", OracleDbType.Date);"
				+ " string s = \"OracleType.DateTime\"; } }\n", Read(ide, "MsClient.cs"));
			Assert.Equal(Ansi.GetBytes("using Devart.Data.Oracle;\n// Café\n"), File.ReadAllBytes(Path.Combine(ide.Project("Legacy").Folder, "Ansi.cs")));
			// The two ODP.NET usings merge into one, leaving a blank line. The fully qualified
			// parameter type is renamed, and OracleRefCursor becomes OracleCursor.
			Assert.Equal("using Devart.Data.Oracle;\n\nclass B { void M() { var p = new Devart.Data.Oracle.OracleParameter(\"p\", OracleDbType.VarChar);"
				+ " OracleCursor r = null; } }\n", Read(ide, Path.Combine("Data", "Odp.cs")));
			Assert.Contains("Imports Devart.Data.Oracle\n", Read(ide, "Managed.vb"));
			Assert.Contains("OracleDbType.NVarChar", Read(ide, "Managed.vb"));
			Assert.Equal("class D { }\n", Read(ide, "Untouched.cs"));
			Assert.Equal("using System.Data.OracleClient;\n", Read(ide, Path.Combine("obj", "Generated.cs")));
			Assert.Contains("<Reference Include=\"Devart.Data.Oracle\" />", File.ReadAllText(ide.Project("Legacy").File));
			Assert.Contains("Converted: MsClient.cs", report);
			Assert.Contains("Failed: Broken.cs", report);
		}

		[Fact]
		public void MigrationWizardConvertsOnlyTheChosenClient()
		{
			DteModel ide = Legacy();
			using (OracleMigrationWizard wizard = new OracleMigrationWizard(ide.Dte))
			{
				wizard.Show();
				wizard.ButtonNext.PerformClick();
				CheckedListBox providers = Sample.Find<CheckedListBox>(wizard.CurrentPage);
				// Item order is not relied on, so names are sorted before comparing. Only the
				// Microsoft client stays checked, which gives one converted file while the other
				// two files keep their usings.
				Assert.Equal(new[] { "Microsoft Oracle Client", "Oracle Managed ODP.NET", "Oracle ODP.NET" }, providers.Items.Cast<object>().Select(item => item.ToString()).OrderBy(name => name));
				for (int i = 0; i < providers.Items.Count; i++)
					providers.SetItemChecked(i, providers.Items[i].ToString() == "Microsoft Oracle Client");
				wizard.ButtonNext.PerformClick();
				Assert.Equal(1, wizard.ConvertedFilesCount);
				Assert.Equal(WizardProviderKinds.MicrosoftOracleClient, wizard.CurrentProvider);
			}
			Assert.StartsWith("using Devart.Data.Oracle;", Read(ide, "MsClient.cs"));
			Assert.StartsWith("Imports Oracle.ManagedDataAccess.Client", Read(ide, "Managed.vb"));
			Assert.StartsWith("using Oracle.DataAccess.Client;", Read(ide, Path.Combine("Data", "Odp.cs")));
		}

		[Fact]
		public void MigrationWizardNeedsAProvider()
		{
			using (OracleMigrationWizard wizard = new OracleMigrationWizard(Legacy().Dte))
			{
				wizard.Show();
				wizard.ButtonNext.PerformClick();
				CheckedListBox providers = Sample.Find<CheckedListBox>(wizard.CurrentPage);
				for (int i = 0; i < providers.Items.Count; i++)
					providers.SetItemChecked(i, false);
				// With nothing checked, Next shows a message and no file is converted.
				string message = WinFormsDriver.WhileShown(() => wizard.ButtonNext.PerformClick(), form => form != wizard ? WinFormsDriver.AllText(form) : null);
				Assert.Contains("Please select at least one provider.", message);
				Assert.Equal(0, wizard.ConvertedFilesCount);
			}
		}
	}
}
