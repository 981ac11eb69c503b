using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Devart.EntityDeveloper.Vs;
using EntityDeveloper;
using EntityDeveloper.EntityFramework;
using EntityDeveloper.TemplateEngine;
using Ide;

namespace Examples
{
	internal static class EntityDeveloperVs
	{
		/// <summary>
		/// model PROVIDERSFOLDER EFVERSION CONNECTIONPROVIDER [TARGETPROVIDER] plays the
		/// designer ("-" for no connection provider) and prints the model's references, the provider
		/// assembly name and its services class.
		/// </summary>
		public static void Model(string[] args)
		{
			ProvidersManager.ProvidersFolder = args[0];
			EntityContextModel model = new EntityContextModel();
			model.Settings.EntityFrameworkVersion = (EntityFrameworkVersion)Enum.Parse(typeof(EntityFrameworkVersion), args[1]);
			if (args[2] != "-")
				model.Connection = new ModelConnection { ProviderName = args[2] };
			if (args.Length > 3)
				model.Settings.ModelFirstSettings.TargetProviderName = args[3];
			string provider = args[2] != "-" ? args[2] : args.Length > 3 ? args[3] : null;
			Console.WriteLine("references: {0}", string.Join(", ", EntityProviderProjectReferences.GetModelReferences(model)));
			Console.WriteLine("provider assembly: {0}", EntityProviderProjectReferences.GetDevartProviderAssemblyName(provider, model.Settings.EntityFrameworkVersion));
			try
			{
				Console.WriteLine("services class: {0}", EntityProviderProjectReferences.GetDevartEntityProviderServiceClass(provider));
			}
			catch (ArgumentException ex)
			{
				Console.WriteLine("services class: refused ({0})", ex.Message);
			}
		}

		/// <summary>
		/// solution SOLUTIONFOLDER PROJECT ASSEMBLY MODELFILE plays the IDE and the
		/// designer: the output picker, then the project questions for the given names.
		/// </summary>
		public static void Solution(string[] args)
		{
			DteModel ide = new DteModel(args[0]);
			ide.SelectedProject = ide.Project(args[1]);
			SolutionStructureProvider provider = new SolutionStructureProvider(ide.Dte);
			OutputInfo output = new OutputInfo();
			provider.GetSolution(output);
			Console.WriteLine("output project: '{0}', folder: '{1}'", output.Project, output.ProjectFolder);
			Console.WriteLine("referenced assembly path: {0}", provider.GetReferencedAssemblyPath(args[2]));
			Console.WriteLine("referenced assembly loads: {0}", provider.ResolveReferencedAssembly(args[2]));
			Console.WriteLine("model project folder: {0}", provider.GetModelProjectDirectory(args[3]));
			Console.WriteLine("configuration file: {0}", provider.GetConfigurationFile());
			Console.WriteLine(".NET Core project: {0}", provider.IsNetCoreProject());
		}

		/// <summary>
		/// options plays the IDE's options dialog: it creates the three pages and shows each
		/// page's control; OK leaves the page, which stays open when its control fails validation.
		/// </summary>
		public static void Options(string[] args)
		{
			foreach (VsDialogPageEx page in new VsDialogPageEx[] { new VsGeneralOptionsPage(), new VsNhibernateOptionsPage(), new VsOracleOptionsPage() })
			{
				using (Form dialog = new Form { Text = page.GetType().Name, Width = 360, Height = 200 })
				{
					Control control = (Control)page.GetWindow();
					control.Dock = DockStyle.Fill;
					Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
					ok.Click += delegate
					{
						if (page.Deactivate())
							dialog.DialogResult = DialogResult.OK;
					};
					dialog.Controls.Add(control);
					dialog.Controls.Add(ok);
					Console.WriteLine("{0}: {1}", page.GetType().Name, dialog.ShowDialog());
				}
			}
		}

		/// <summary>
		/// rename SOLUTIONFOLDER PROJECT FILE KIND:NAME:NEWNAME[:PARENT]... plays the designer
		/// after a model change: it renames through the IDE's code model of the project's file.
		/// </summary>
		public static void Rename(string[] args)
		{
			DteModel ide = new DteModel(args[0]);
			EnvDTE.ProjectItem item = (EnvDTE.ProjectItem)ide.Project(args[1]).Proxy.ProjectItems.Item(args[2]);
			List<RefactoringCodeObject> renames = args.Skip(3).Select(text => text.Split(':')).Select(parts => new RefactoringCodeObject
			{
				Kind = (RefactoringCodeKind)Enum.Parse(typeof(RefactoringCodeKind), parts[0]),
				Name = parts[1],
				NewName = parts[2],
				ParentName = parts.Length > 3 ? parts[3] : null
			}).ToList();
			VsModelRefactoringHelper.Refactoring(new List<EnvDTE.ProjectItem> { item }, renames);
			Console.WriteLine(System.IO.File.ReadAllText(item.get_FileNames(0)));
		}
	}
}
