/*
 * Extension methods answer the designer's questions about an EnvDTE project. They report its kind
 * and its target framework, and they find its model files by a depth-first walk of the item tree
 * that matches file extensions. CreateAssembliesCollector wraps the project in a
 * ProjectAssembliesCollector. The collector's methods read the project's references and folder
 * again on each call and return plain ProjectAssembly and ProjectConfigurationFile values, so
 * nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EnvDTE;

namespace Devart.EntityDeveloper.Vs.EdmxProvider
{
  /// <summary>
  /// What the designer needs to know about an IDE project.
  /// </summary>
  internal static class ProjectExtensions
  {
    /// <summary>
    /// IsWebSite compares Project.Kind with this GUID and ignores case.
    /// </summary>
    private const string WebSiteKind = "{E24C65DC-7377-472b-9ABA-BC803B73C61A}";
    private static readonly string[] ModelExtensions = { ".edml", ".edmx", ".lqml", ".hbml" };

    public static bool IsWebSite(this Project project)
    {
      return string.Equals(project.Kind, WebSiteKind, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The project's model files, in its folders too.
    /// </summary>
    public static IEnumerable<ProjectItem> GetModelProjectItems(this Project project)
    {
      return GetModelProjectItems(project.ProjectItems);
    }

    private static IEnumerable<ProjectItem> GetModelProjectItems(ProjectItems items)
    {
      foreach (ProjectItem item in items)
      {
        // Only the lowered last extension is matched. "Orders.EDMX" gives ".edmx" and matches,
        // while "Orders.edmx.diagram" gives ".diagram" and does not; a name with no extension
        // gives "" and never matches.
        if (Array.IndexOf(ModelExtensions, Path.GetExtension(item.Name).ToLowerInvariant()) >= 0)
          yield return item;
        // Each item is yielded before the items nested under it, so a parent model file comes
        // ahead of any model files below it. An item whose ProjectItems is null ends the descent
        // there.
        if (item.ProjectItems != null)
          foreach (ProjectItem nested in GetModelProjectItems(item.ProjectItems))
            yield return nested;
      }
    }

    public static ProjectAssembliesCollector CreateAssembliesCollector(this Project project)
    {
      return new ProjectAssembliesCollector(project);
    }

    public static bool IsDotNetCoreProject(this Project project)
    {
      // The prefix test is ordinal and case-sensitive: a moniker such as ".NETCoreApp,Version=..."
      // gives true, and ".NETFramework,..." gives false.
      return ((string)project.Properties.Item("TargetFrameworkMoniker").Value).StartsWith(".NETCoreApp", StringComparison.Ordinal);
    }
  }

  /// <summary>
  /// The assemblies a project references and its configuration file.
  /// </summary>
  internal class ProjectAssembliesCollector
  {
    private readonly Project project;

    public ProjectAssembliesCollector(Project project)
    {
      this.project = project;
    }

    /// <summary>
    /// A reference whose file exists gets that assembly's full name; any other keeps its simple
    /// name.
    /// </summary>
    public ProjectAssembly[] GetReferencedAssemblies()
    {
      List<ProjectAssembly> assemblies = new List<ProjectAssembly>();
      // The project's Object must be a VSLangProj.VSProject, because the cast throws for any other
      // object.
      foreach (VSLangProj.Reference reference in ((VSLangProj.VSProject)project.Object).References)
      {
        string location = reference.Path;
        // When the path names no existing file, the reference keeps its simple name. When the file
        // exists, its assembly metadata supplies the full display name.
        string fullName = File.Exists(location) ? AssemblyName.GetAssemblyName(location).FullName : reference.Name;
        assemblies.Add(new ProjectAssembly(reference.Name, fullName, location));
      }
      return assemblies.ToArray();
    }

    /// <summary>
    /// Web.config for a web application, App.config otherwise, in the project's folder.
    /// </summary>
    public ProjectConfigurationFile GetConfigurationFile()
    {
      string folder = (string)project.Properties.Item("FullPath").Value;
      string webConfig = Path.Combine(folder, "Web.config");
      // Only Web.config is checked for existence, so the App.config path is returned even when
      // that file is absent.
      return new ProjectConfigurationFile(File.Exists(webConfig) ? webConfig : Path.Combine(folder, "App.config"));
    }
  }

  internal class ProjectAssembly
  {
    public ProjectAssembly(string name, string fullName, string location)
    {
      Name = name;
      FullName = fullName;
      Location = location;
    }

    public string Name { get; private set; }

    public string FullName { get; private set; }

    public string Location { get; private set; }
  }

  internal class ProjectConfigurationFile
  {
    public ProjectConfigurationFile(string filePath)
    {
      FilePath = filePath;
    }

    public string FilePath { get; private set; }
  }
}
