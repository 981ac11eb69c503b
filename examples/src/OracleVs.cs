using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Devart.Data.Oracle.Vs;
using Devart.Data.Oracle.Vs.DDEX;
using Devart.Data.Oracle.Wizards;
using Ide;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Shell.Interop;

namespace Examples
{
	internal static class OracleVs
	{
		/// <summary>
		/// The command ids of the package's menu, as its menu resource names them.
		/// </summary>
		private static readonly uint[] CommandIds = { 0x0100, 0x0200, 0x0300, 0x0400, 0x0500, 0x0600, 0x0700, 0x0800, 0x0900, 0x1000, 0x1100, 0x1200, 0x1300, 40976, 40992 };

		/// <summary>
		/// package SOLUTIONFOLDER PROJECT [COMMANDID...] plays the IDE: it sites
		/// the package, prints its commands and about-box details, raises the broadcast that follows
		/// start-up and a build, invokes the given commands (hex like 0x0500, or decimal), then
		/// prints what the IDE was asked to do.
		/// </summary>
		public static void Package(string[] args)
		{
			DteModel ide = new DteModel(args[0]);
			ide.SelectedProject = ide.Project(args[1]);
			ide.UIShell.ToolWindows.Add(new Guid("74628d84-f8f6-41ba-aef2-7aeea57b3267"));
			ConnectionPage.LastConnectionString = "Data Source=" + OracleWizards.CreateServer(new List<string>()) + ";User Id=HR";

			OracleDataProviderPackage package = new OracleDataProviderPackage();
			package.SetSite(ide.Services);
			object factory = ((IServiceProvider)package).GetService(typeof(OracleProviderObjectFactory));
			Console.WriteLine("factory service: {0}", factory == null ? "none" : factory.GetType().FullName);
			IMenuCommandService commands = (IMenuCommandService)((IServiceProvider)package).GetService(typeof(IMenuCommandService));
			foreach (uint id in CommandIds)
			{
				MenuCommand command = commands.FindCommand(new CommandID(PackageIdentifiers.PackageGuid, (int)id));
				Console.WriteLine("command 0x{0:X4} {1}", id, command == null ? "not registered" : command.Visible ? "visible" : "hidden");
			}
			string name, details, id2;
			((IVsInstalledProduct)package).OfficialName(out name);
			((IVsInstalledProduct)package).ProductDetails(out details);
			((IVsInstalledProduct)package).ProductID(out id2);
			Console.WriteLine("about: {0}; {1}; {2}", name, details.Replace("\r\n", " | "), id2);

			ide.Shell.Zombie = false;
			ide.Shell.Broadcast(0x0015);
			Console.WriteLine("toolbox: {0}", string.Join(", ", ide.Toolbox.Items.Select(item => item.Key + "/" + item.Value.TypeName)));
			ide.BuildEvents.BeginBuild(EnvDTE.vsBuildScope.vsBuildScopeSolution, EnvDTE.vsBuildAction.vsBuildActionBuild);

			foreach (string command in args.Skip(2))
			{
				int value = command.StartsWith("0x") ? Convert.ToInt32(command, 16) : int.Parse(command);
				try
				{
					commands.FindCommand(new CommandID(PackageIdentifiers.PackageGuid, value)).Invoke();
				}
				catch (Exception ex)
				{
					Console.WriteLine("command {0} failed: {1}", command, ex.Message);
				}
			}
			Console.WriteLine("help topics: {0}", string.Join(", ", ide.Help.Topics));
			Console.WriteLine("tool windows shown: {0}", ide.UIShell.Shown.Count);
			Console.WriteLine("active document: {0}; active window: {1}", OracleDataProviderPackage.GetActiveDocumentFullName(), OracleDataProviderPackage.GetActiveWindowFullName());
		}

		/// <summary>
		/// connection [CONNECTIONSTRING] plays the IDE's Add Connection dialog: it creates the
		/// provider's connection properties and control through its factory, shows the control and
		/// prints the connection string after OK.
		/// </summary>
		public static void Connection(string[] args)
		{
			OracleProviderObjectFactory factory = new OracleProviderObjectFactory();
			DataConnectionProperties properties = (DataConnectionProperties)factory.CreateObject(typeof(DataConnectionProperties));
			DataConnectionUIControl control = (DataConnectionUIControl)factory.CreateObject(typeof(DataConnectionUIControl));
			properties.Parse(args.Length > 0 ? args[0] : "");
			control.Initialize(properties);
			control.LoadProperties();
			using (Form dialog = new Form { Text = "Add Connection", ClientSize = new System.Drawing.Size(320, 130) })
			{
				FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
				Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
				buttons.Controls.AddRange(new Control[] { cancel, ok });
				control.Dock = DockStyle.Fill;
				dialog.Controls.AddRange(new Control[] { control, buttons });
				dialog.AcceptButton = ok;
				dialog.CancelButton = cancel;
				DialogResult result = dialog.ShowDialog();
				Console.WriteLine("{0}: {1}", result, properties.ToFullString());
			}
		}

		/// <summary>
		/// schema COLLECTION [RESTRICTION...] [--server SCRIPT] [--user USER] plays the schema
		/// browser on the sample server, or on one built from the script: it creates the provider's
		/// objects through its factory and prints the collection's rows ("-" is a null restriction).
		/// </summary>
		public static void Schema(string[] arguments)
		{
			List<string> args = arguments.ToList();
			string server = OracleWizards.CreateServer(args);
			int user = args.IndexOf("--user");
			string userId = user < 0 ? "HR" : args[user + 1];
			if (user >= 0)
				args.RemoveRange(user, 2);
			OracleProviderObjectFactory factory = new OracleProviderObjectFactory();
			DataConnectionSupport support = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
			support.ConnectionString = "Data Source=" + server + ";User Id=" + userId;
			Devart.Data.Oracle.Vs.DDEX.OracleDataObjectEnumerator enumerator = new Devart.Data.Oracle.Vs.DDEX.OracleDataObjectEnumerator();
			enumerator.Connection = new DataConnection(support);
			object[] restrictions = args.Skip(1).Select(value => value == "-" ? null : (object)value).ToArray();
			DataReader reader = enumerator.EnumerateObjects(args[0], null, restrictions.Length == 0 ? null : restrictions, null, new object[] { args[0] });
			if (reader == null)
				return;
			while (reader.Read())
				Console.WriteLine(string.Join(" | ", Enumerable.Range(0, reader.ItemCount).Select(i => reader.GetItemName(i) + "=" + reader.GetItem(i))));
		}

		/// <summary>
		/// value-editor TYPE VALUE... opens the value editor for an array-bound parameter of
		/// the Oracle type with the given elements, then prints the elements it wrote back.
		/// </summary>
		public static void ValueEditor(string[] args)
		{
			OracleDbType type = (OracleDbType)Enum.Parse(typeof(OracleDbType), args[0]);
			OracleParameter parameter = new OracleParameter("P_VALUES", type);
			parameter.ArrayLength = args.Length - 1;
			for (int i = 1; i < args.Length; i++)
				parameter[i - 1] = OracleUtils.ObjectToOracleValue(args[i], type);
			using (OracleParameterValueEditor editor = new OracleParameterValueEditor(parameter))
				Console.WriteLine("dialog: {0}", editor.ShowDialog());
			for (int i = 0; i < parameter.ArrayLength; i++)
				Console.WriteLine("[{0}] {1}", i, OracleUtils.OracleValueToString(parameter[i]));
		}

		/// <summary>
		/// name-dialog NAME CONTEXT opens the object name dialog and prints the name chosen.
		/// </summary>
		public static void NameDialog(string[] args)
		{
			using (ObjectNameForm form = new ObjectNameForm(args[0], args[1]))
			{
				form.SetOriginalName(args[0]);
				form.SetNewName(args[0]);
				Console.WriteLine("{0}: {1}", form.ShowDialog(), form.GetNewName());
			}
		}
	}
}
