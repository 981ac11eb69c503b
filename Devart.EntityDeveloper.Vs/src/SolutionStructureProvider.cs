/*
 * Exposes the open Visual Studio solution to the model tooling through the DTE automation object.
 * GetSolution builds a tree of OutputProjectItem nodes with FillProjects, FillProject and
 * FillFolders: solution folders, projects, then physical folders. It shows the tree in a picker
 * and writes the chosen project and folder path into an OutputInfo. The remaining methods answer
 * queries about the first active project, such as referenced assembly paths, the configuration
 * file and the project kind, and about which project directory contains a given model file.
 */
using Devart.Common.Vs;
using Microsoft.VisualStudio;
using System;
using System.Text;
using Microsoft.VisualStudio.Shell;
using System.Reflection;
using EntityDeveloper;
using EntityDeveloper.TemplateEngine;
using EnvDTE;
using Devart.EntityDeveloper.Vs.EdmxProvider;
using EntityDeveloper.Dialogs;
using Devart.Shell.Vs.Packages;
using System.Linq;

namespace Devart.EntityDeveloper.Vs
{
  public class SolutionStructureProvider : ISolutionStructureProvider
  {
    /// <summary>
    /// The same DTE instance backs every query, so results follow whatever solution and selection
    /// Visual Studio currently has.
    /// </summary>
    private DTE _dte;

    public SolutionStructureProvider(DTE dte)
    {
      this._dte = dte;
    }

    /// <summary>
    /// The user's choice reaches the caller only through outputInfo; the return value is false on
    /// every path. Cancelling the dialog, or choosing a solution-level node, leaves outputInfo
    /// unchanged.
    /// </summary>
    public bool GetSolution(OutputInfo outputInfo)
    {
      OutputProjectItem solutionItem = new OutputProjectItem();
      solutionItem.Name = System.IO.Path.GetFileNameWithoutExtension(_dte.Solution.FullName);
      FillProjects(_dte.Solution.Projects, solutionItem);

      SelectProjectFolderForm form = new SelectProjectFolderForm();
      form.RootItem = solutionItem;
      if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        OutputProjectItem selectedItem = form.SelectedItem;
        switch (selectedItem.Type)
        {
          case OutputProjectItemType.Project: 
            outputInfo.Project = selectedItem.Name;
            outputInfo.ProjectFolder = String.Empty;
            break;
          case OutputProjectItemType.Folder:
            outputInfo.Project = String.Empty;
            // The folder path is built upward through parent folders. For project P with folder C
            // inside B inside A, choosing C gives ProjectFolder "A\B\C" and Project "P".
            StringBuilder projectFolder = new StringBuilder(selectedItem.Name);
            while (selectedItem.Parent != null && selectedItem.Parent.Type == OutputProjectItemType.Folder)
            {
              projectFolder.Insert(0, String.Format("{0}\\", selectedItem.Parent.Name));
              selectedItem = selectedItem.Parent;
            }
            outputInfo.ProjectFolder =  projectFolder.ToString();
            // Project stays empty unless the top folder in the chain sits directly under a project
            // node.
            if (selectedItem.Parent != null && selectedItem.Parent.Type == OutputProjectItemType.Project)
              outputInfo.Project = selectedItem.Parent.Name;            
            break;
        }
      }

      return false;
    }

    public void FillProjects(Projects projects, OutputProjectItem parentProjectItem)
    {
      foreach (Project project in projects)
        FillProject(project, parentProjectItem);
    }

    /// <summary>
    /// Each child is filled in before the node is added to its parent, so the parent only ever
    /// receives a complete subtree.
    /// </summary>
    public void FillProject(Project project, OutputProjectItem parentProjectItem)
    {
      OutputProjectItem projectItem = new OutputProjectItem();
      projectItem.Name = project.Name;
      projectItem.Parent = parentProjectItem;

      // A solution folder becomes a Solution-type node. Its nested projects are reached through
      // each item's SubProject; items without a SubProject are skipped.
      if (project.Kind == EnvDTE80.ProjectKinds.vsProjectKindSolutionFolder)
      {
        projectItem.Type = OutputProjectItemType.Solution;

        if (project.ProjectItems != null)
          foreach (ProjectItem item in project.ProjectItems)
            if (item.SubProject != null)  
              FillProject(item.SubProject, projectItem);
      }
      else
      {
        projectItem.Type = OutputProjectItemType.Project;

        if (project.ProjectItems != null)
          FillFolders(project.ProjectItems, projectItem);
      }

      parentProjectItem.SubItems.Add(projectItem);
    }

    /// <summary>
    /// Only physical folders become nodes, so files and other item kinds are left out of the tree.
    /// Subfolders are filled recursively before each folder is attached.
    /// </summary>
    public void FillFolders(ProjectItems projectItems, OutputProjectItem parentProjectItem)
    {
      foreach (ProjectItem item in projectItems)
      {
        if (item.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFolder)
        {
          OutputProjectItem itemProjectItem = new OutputProjectItem();
          itemProjectItem.Name = item.Name;
          itemProjectItem.Type = OutputProjectItemType.Folder;
          itemProjectItem.Parent = parentProjectItem;

          if (item.ProjectItems != null)
            FillFolders(item.ProjectItems, itemProjectItem);

          parentProjectItem.SubItems.Add(itemProjectItem);
        }
      }
    }

    /// <summary>
    /// Returns null when no path is found or when LoadFrom throws, because the exception is
    /// swallowed.
    /// </summary>
    public System.Reflection.Assembly ResolveReferencedAssembly(string assemblyName)
    {
      var path = GetReferencedAssemblyPath(assemblyName);
      if (!string.IsNullOrEmpty(path))
      {
        try
        {
          var assembly = System.Reflection.Assembly.LoadFrom(path);
          if (assembly != null)
            return assembly;
        }
        catch
        {
        }
      }

      return null;
    }

    /// <summary>
    /// Looks only at the first active project, and returns null for a web site project or one
    /// without an automation object. A case-sensitive match on the simple Name is tried first; the
    /// full assembly name is then compared case-insensitively.
    /// </summary>
    public string GetReferencedAssemblyPath(string assemblyName)
    {
      if (((object[])_dte.ActiveSolutionProjects).Length == 0)
        return null;
      Project project = (Project)((object[])_dte.ActiveSolutionProjects)[0];
      if (project.Object == null || project.IsWebSite())
        return null;
      ProjectAssembliesCollector searcher = project.CreateAssembliesCollector();
      ProjectAssembly[] assemblies = searcher.GetReferencedAssemblies();
      ProjectAssembly assembly = assemblies.FirstOrDefault(x => x.Name == assemblyName);
      if (assembly == null)
        foreach (ProjectAssembly projectAssembly in assemblies)
          if (string.Equals(projectAssembly.FullName, assemblyName, StringComparison.InvariantCultureIgnoreCase))
          {
            assembly = projectAssembly;
            break;
          }
      if (assembly != null)
        return assembly.Location;
      return null;
    }

    /// <summary>
    /// Compares each project's model items by their first file name, ignoring case, and returns
    /// that project's folder. If no project owns the model, it falls back to the first active
    /// project, or returns an empty string when there is no usable active project.
    /// </summary>
    public string GetModelProjectDirectory(string fullModelFileName)
    {
      foreach (Project project in _dte.Solution.Projects)
      {
        if (project.Object == null || project.IsWebSite()) 
          continue;

        foreach (ProjectItem projectItem in project.GetModelProjectItems())
          if (string.Compare(projectItem.FileNames[0], fullModelFileName, true) == 0)
            return System.IO.Path.GetDirectoryName(project.Properties.Item("FullPath").Value.ToString());
      }
      
      object[] activeProjects = (object[])this._dte.ActiveSolutionProjects;
      if (activeProjects.Length == 0)
      {
        return "";
      }
      Project activeProject = (Project)activeProjects[0];
      if (activeProject.Object != null && !activeProject.IsWebSite())
        return System.IO.Path.GetDirectoryName(activeProject.Properties.Item("FullPath").Value.ToString());
      return "";
    }

    /// <summary>
    /// Returns null when there is no active project or it is a web site, in the same way as
    /// GetReferencedAssemblyPath.
    /// </summary>
    public string GetConfigurationFile()
    {
      if (((object[])_dte.ActiveSolutionProjects).Length == 0)
        return null;
      Project project = (Project)((object[])_dte.ActiveSolutionProjects)[0];
      if (project.Object == null || project.IsWebSite())
        return null;
      ProjectAssembliesCollector searcher = project.CreateAssembliesCollector();
      return searcher.GetConfigurationFile().FilePath;
    }

    /// <summary>
    /// Returns false when no project is active. Otherwise it checks only the first active project.
    /// </summary>
    public bool IsNetCoreProject()
    {
      if (((object[])_dte.ActiveSolutionProjects).Length == 0)
        return false;
      Project project = (Project)((object[])_dte.ActiveSolutionProjects)[0];
      return project.Object != null && project.IsDotNetCoreProject();
    }
  }
}
