/*
 * Runs the objects wizard over two pages and keeps the state they share: the open connection, two
 * sorted lists handed out by reference through the Get methods, and one OracleObjectWizard used
 * for generation. Finish copies the connection and a language into that object, then runs
 * generation while its IsGenerating flag is set.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using Devart.Common;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;

namespace Devart.Data.Oracle.Wizards
{
	/// <summary>
	/// The objects wizard: a connection, then the object types and attributes to wrap; Finish
	/// generates the wrapper classes into the project.
	/// </summary>
	internal class GeneratorOptions : Wizard
	{
		private readonly SortedList selectedUserTypes = new SortedList();
		private readonly SortedList allObjectTypes = new SortedList();
		private readonly OracleObjectWizard storageClass;
		private readonly IIdeProject project;

		public GeneratorOptions(IDesignerHost host, IIdeProject project, string projectName)
		{
			this.project = project;
			storageClass = new OracleObjectWizard(this);
			storageClass.DesignerHost = host;
			Text = "Oracle Objects Wizard - " + projectName;
			// Runs each time the connection page opens a connection going forward; the lists are
			// cleared because their entries came from the previous connection.
			AddPage(new ConnectionPage(this, delegate (OracleConnection connection)
			{
				Connection = connection;
				selectedUserTypes.Clear();
				allObjectTypes.Clear();
			}));
			AddPage(new ObjectsWizardPage(this));
		}

		public OracleConnection Connection { get; set; }

		public string UserId { get; set; }

		public string Server { get; set; }

		public OracleObjectWizard StorageClass
		{
			get { return storageClass; }
		}

		public Type PascalCodeDomProviderType
		{
			get { return Utils.GetPascalCodeDomProviderType(); }
		}

		public SortedList GetSelectedUserTypes()
		{
			return selectedUserTypes;
		}

		public SortedList GetAllObjectTypes()
		{
			return allObjectTypes;
		}

		/// <summary>
		/// Classes are generated in the project's language.
		/// </summary>
		protected override void OnFinish()
		{
			storageClass.Connection = Connection;
			// Other falls back to C#, so a project of an unknown kind still gets C# classes.
			storageClass.Language = project.Language == DotNetLanguage.Other ? DotNetLanguage.CSharp : project.Language;
			storageClass.IsGenerating = true;
			// The finally resets the flag even when generation throws; Wizard.Next then shows the
			// exception's message and keeps the dialog open.
			try
			{
				storageClass.GenerateWrapperClasses(project.Project);
			}
			finally
			{
				storageClass.IsGenerating = false;
			}
		}
	}

	internal static class OracleObjectsWizardLauncherService
	{
		public static void ActivateObjectsWizard(IDesignerHost host, IIdeProject project, string projectName)
		{
			using (GeneratorOptions wizard = new GeneratorOptions(host, project, projectName))
				wizard.ShowDialog();
		}
	}
}
