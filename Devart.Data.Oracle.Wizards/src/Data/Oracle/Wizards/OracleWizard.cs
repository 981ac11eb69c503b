using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel.Design;
using Devart.Common;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;

namespace Devart.Data.Oracle.Wizards
{
	/// <summary>
	/// The package wizard: a connection, the package, the code options; Finish writes the package's
	/// wrapper class into the project.
	/// </summary>
	internal class OracleWizard : Wizard
	{
		private readonly ProjectSettings settings = new ProjectSettings();
		private readonly ArrayList ownedObjNames = new ArrayList();
		private readonly ArrayList objNames = new ArrayList();
		private OracleConnection connection;

		public OracleWizard(IIdeProject project, string projectName)
		{
			Project = project;
			Text = "Oracle Package Wizard - " + projectName;
			AddPage(new ConnectionPage(this, delegate (OracleConnection opened)
			{
				connection = opened;
				ownedObjNames.Clear();
				objNames.Clear();
			}));
			AddPage(new PackageChoosePage(this));
			AddPage(new CodeOptionsPage(this));
		}

		public IIdeProject Project { get; private set; }

		public string OraUser { get; set; }

		public string OraServer { get; set; }

		public Type GetCLRPackageType()
		{
			return Utils.GetPascalCodeDomProviderType();
		}

		public ProjectSettings GetOracleCommand()
		{
			return settings;
		}

		public OracleConnection GetOracleConnection()
		{
			return connection;
		}

		public ArrayList GetOwnedObjNamesList()
		{
			return ownedObjNames;
		}

		public ArrayList GetObjNamesList()
		{
			return objNames;
		}

		/// <summary>
		/// The class name must be an identifier, and so must each part of the namespace.
		/// </summary>
		public bool CheckDefNamespaceAndUserControls()
		{
			if (!CodeGenerator.IsValidLanguageIndependentIdentifier(settings.TypeName))
			{
				ShowErrorMessage(string.Format("'{0}' is not a valid class name.", settings.TypeName));
				return false;
			}
			if (settings.NameSpace.Length > 0)
				foreach (string part in settings.NameSpace.Split('.'))
					if (!CodeGenerator.IsValidLanguageIndependentIdentifier(part))
					{
						ShowErrorMessage(string.Format("'{0}' is not a valid namespace.", settings.NameSpace));
						return false;
					}
			return true;
		}

		protected override void OnFinish()
		{
			new PackageWrapperGenerator(connection, settings).Generate(Project.Project);
		}
	}

	/// <summary>
	/// The package and code options chosen in the package wizard.
	/// </summary>
	internal class ProjectSettings
	{
		public ProjectSettings()
		{
			ObjectName = "";
			CommandText = "";
			TypeName = "";
			NameSpace = "";
			RemoveUnderscores = true;
			CaseDefinition = NameCase.Capitalized;
		}

		public string ObjectName { get; set; }

		/// <summary>
		/// The package owner.
		/// </summary>
		public string CommandText { get; set; }

		public string TypeName { get; set; }

		public string NameSpace { get; set; }

		public bool RemoveUnderscores { get; set; }

		public NameCase CaseDefinition { get; set; }

		public bool UseNullableTypes { get; set; }

		public DotNetLanguage Language { get; set; }

		/// <summary>
		/// Names a class or member from a database name, by the objects wizard's naming rule.
		/// </summary>
		public string GetNameForClass(string name, bool firstUpper)
		{
			return CreateNaming().GetCase(name, firstUpper);
		}

		internal OracleObjectWizard CreateNaming()
		{
			OracleObjectWizard naming = new OracleObjectWizard(null);
			naming.NameCase = CaseDefinition;
			naming.RemoveUnderscores = RemoveUnderscores;
			naming.UseNullableTypes = UseNullableTypes;
			naming.Language = Language;
			return naming;
		}
	}

	internal static class OraclePackWizardLauncherService
	{
		public static void ActivatePackageWizard(IDesignerHost host, IIdeProject project, string projectName)
		{
			using (OracleWizard wizard = new OracleWizard(project, projectName))
				wizard.ShowDialog();
		}
	}
}
