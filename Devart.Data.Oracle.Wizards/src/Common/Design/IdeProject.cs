using System.ComponentModel.Design;
using System.Globalization;
using Devart.Common;

namespace Devart.Common.Design
{
	/// <summary>
	/// The project the design-time tools work on.
	/// </summary>
	internal interface IIdeProject
	{
		string Name { get; }

		string DefaultNamespace { get; }

		DotNetLanguage Language { get; }

		EnvDTE.Project Project { get; }

		void AddReference(string assemblyName);
	}

	internal class VsIdeProject : IIdeProject
	{
		private readonly EnvDTE.Project project;

		public VsIdeProject(EnvDTE.Project project)
		{
			this.project = project;
		}

		/// <summary>
		/// The first project selected in the solution explorer (null when none is), and the
		/// designer host of the active window, when it has one.
		/// </summary>
		public static void GetCurrentProject(EnvDTE._DTE dte, out IDesignerHost host, out IIdeProject project, out string projectName)
		{
			EnvDTE.Window window = dte.ActiveWindow;
			host = window == null ? null : window.Object as IDesignerHost;
			object[] projects = (object[])dte.ActiveSolutionProjects;
			project = projects.Length == 0 ? null : new VsIdeProject((EnvDTE.Project)projects[0]);
			projectName = project == null ? null : project.Name;
		}

		public string Name
		{
			get { return project.Name; }
		}

		public EnvDTE.Project Project
		{
			get { return project; }
		}

		public string DefaultNamespace
		{
			get
			{
				try
				{
					return (string)project.Properties.Item("DefaultNamespace").Value;
				}
				catch
				{
					return "";
				}
			}
		}

		/// <summary>
		/// From the project kind; a web site is taken as C#.
		/// </summary>
		public DotNetLanguage Language
		{
			get
			{
				switch (project.Kind.ToUpper(CultureInfo.InvariantCulture))
				{
					case "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}":
						return DotNetLanguage.VBNet;
					case "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}":
					case "{E24C65DC-7377-472B-9ABA-BC803B73C61A}":
						return DotNetLanguage.CSharp;
					default:
						return DotNetLanguage.Other;
				}
			}
		}

		public void AddReference(string assemblyName)
		{
			((VSLangProj.VSProject)project.Object).References.Add(assemblyName);
		}
	}
}
