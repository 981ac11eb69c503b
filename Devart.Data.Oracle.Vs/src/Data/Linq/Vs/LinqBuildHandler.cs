/*
 * Maintains a licenses.licx file in the solution's projects for Devart LINQ provider assemblies
 * whose AssemblyConfiguration attribute contains TRIAL. GetBuildHandler creates a single
 * LinqBuildHandler, found and stored through a static Designer property read by reflection from
 * the Devart.Data.Linq assembly. WriteLicenseFiles uses the lazily built ProviderAssemblies list
 * to choose projects. In each chosen project it locates or places licenses.licx with the
 * GetProjectPath overloads and appends any missing provider type names. A newly created file is
 * added to the project and its build action is set.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using EnvDTE;
using VSLangProj;

namespace Devart.Data.Linq.Vs
{
  internal partial class LinqBuildHandler
  {
    /// <summary>
    /// Shown code only returns this field and never assigns it.
    /// </summary>
    public _dispBuildEvents_OnBuildBeginEventHandler BuildBeginHandler;

    /// <summary>
    /// The result is cached only once it is non-null, so a failed lookup is retried on every call.
    /// </summary>
    static PropertyInfo _IsTrialProp;
    private List<string> _assemblies;
    /// <summary>
    /// Appended as the Version part of licx lines when a project references only the base
    /// Devart.Data.Linq assembly.
    /// </summary>
    private string _mishAssemblyVer;
    
    private _DTE _env;

    /// <summary>
    /// Returns a handler only when the static Designer slot is empty. That call creates the helper
    /// and stores it in the slot. Every later call, or a call when the property can't be found,
    /// returns null. For example, a first call returns a handler and a second call returns null.
    /// </summary>
    public static _dispBuildEvents_OnBuildBeginEventHandler GetBuildHandler(_DTE env)
    {
      PropertyInfo pInfo = GetDesignerProperty();
      if (pInfo != null)
      {
        LinqBuildHandler helper = (LinqBuildHandler)pInfo.GetValue(null, null);
        if (helper == null)
        {
          helper = new LinqBuildHandler(env);
          pInfo.SetValue(null, helper, null);
          return helper.BuildBeginHandler;
        }
      }
      return null;
    }

    static PropertyInfo GetDesignerProperty()
    {
      if (_IsTrialProp == null)
      {
        System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadWithPartialName("Devart.Data.Linq");
        if (assembly != null)
        {
          Type IsTrialType = assembly.GetType("Devart.Data.Linq.Provider.DataProvider");
          _IsTrialProp = IsTrialType.GetProperty("Designer");
        }
      }
      return _IsTrialProp;
    }

    const string MISHDesignerAssemblyName = "Devart.Data.Linq";

    /// <summary>
    /// Built once per instance. The list always starts with Devart.Data.Linq, and each provider
    /// CheckMISASM accepts is appended after it. A Count of 1 therefore means no trial provider was
    /// found.
    /// </summary>
    private List<string> ProviderAssemblies
    {
      get
      {
        if (_assemblies == null)
        {
          _assemblies = new List<string>();
          _assemblies.Add(MISHDesignerAssemblyName);
          string[] providerAssemblies = new string[] { "Devart.Data.Oracle.Linq", "Devart.Data.PostgreSql.Linq", "Devart.Data.MySql.Linq", "Devart.Data.SqlServer.Linq", "Devart.Data.SQLite.Linq" };

          // The && short-circuits, so CheckMISASM (which appends to the list) runs for every name,
          // and the version lookup runs only after it returns true.
          foreach (string str in providerAssemblies)
            if (CheckMISASM(_assemblies, str) && _mishAssemblyVer == "")
            {
              Assembly assembly = Assembly.LoadWithPartialName(str);
              _mishAssemblyVer = assembly.GetName().Version.ToString();
            }
        }
        return _assemblies;
      }
    }

    /// <summary>
    /// Accepts an assembly only if it loads and its first AssemblyConfigurationAttribute contains
    /// TRIAL, matched case-insensitively. On acceptance it adds the name to the given list. Any
    /// exception thrown while loading or reading attributes counts as a rejection.
    /// </summary>
    static bool CheckMISASM(List<string> assemblies, string assemName)
    {
      Assembly asm = null;
      try
      {
        asm = System.Reflection.Assembly.LoadWithPartialName(assemName);
        if (asm == null)
          return false;

        object[] cAttrsLic = asm.GetCustomAttributes(typeof(AssemblyConfigurationAttribute), true);
        if (cAttrsLic.Length == 0)
          return false;

        AssemblyConfigurationAttribute attr = cAttrsLic[0] as AssemblyConfigurationAttribute;
        if (attr == null || attr.Configuration.IndexOf("TRIAL", 0, StringComparison.InvariantCultureIgnoreCase) < 0)
          return false;
        
        assemblies.Add(assemName);
        return true;
      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// Example: "Devart.Data.PostgreSql.Linq" has ".Linq" at index 22, so 22 - 12 = 10 characters
    /// give "PostgreSql". That yields "Devart.Data.PostgreSql.Linq.Provider.PgSqlDataProvider,
    /// Devart.Data.PostgreSql.Linq". For "Devart.Data.Linq", the index 11 - 12 is negative, so the
    /// result is null.
    /// </summary>
    protected string GetProviderTypeName(string aAssemblyFileName)
    {
      int dotLinqIndex = aAssemblyFileName.IndexOf(".Linq");
      if (dotLinqIndex - "Devart.Data.".Length > 0)
      {
        string toolNamePart = aAssemblyFileName.Substring("Devart.Data.".Length,
                                                          dotLinqIndex - "Devart.Data.".Length);

        string classNamePart;
        if (toolNamePart == "PostgreSql")
          classNamePart = "PgSql";
        else if (toolNamePart == "SqlServer")
          classNamePart = "Sql";
        else
          classNamePart = toolNamePart;
        return "Devart.Data." + toolNamePart + ".Linq.Provider." + classNamePart + @"DataProvider, Devart.Data." + toolNamePart + ".Linq";
      }
      return null;
    }

    public void WriteLicenseFiles(vsBuildScope aScope, vsBuildAction Action)
    {
      List<string> providerAssemblies = ProviderAssemblies;

      // Nothing is written when no trial provider was accepted.
      if (providerAssemblies.Count == 0 || (providerAssemblies.Count == 1 && providerAssemblies[0] == "Devart.Data.Linq"))
        return;

      foreach (Project project in _env.Solution.Projects)
      {
        if (project.Globals != null)
        {
          // A project exposing a DeploymentDevice property is skipped.
          bool isCompactFramework = false;
          for(int i=1;i<=project.Properties.Count;i++)
          {
            Property prop = project.Properties.Item(i);
            if (prop.Name == "DeploymentDevice")
              isCompactFramework = true;
            if (prop.Name == "AssemblyName")
            {
              string s = (string)prop.Value;
            }
          }

          if (!isCompactFramework)
          {
            // The cast throws if project.Object is not a VSProject.
            VSProject vsProject = (VSProject)project.Object;

            List<string> projectReferences = new List<string>();

            // EnvDTE collections are 1-based. A reference is kept only when its name exactly
            // equals a list entry.
            for (int j = 1; j <= vsProject.References.Count; j++)
            {
              string assemblyName = vsProject.References.Item(j).Name;

              for (int i = 0; i < providerAssemblies.Count; i++)
              {
                if (assemblyName == providerAssemblies[i])
                {
                  projectReferences.Add(assemblyName);
                  break;
                }
              }
            }

            if (projectReferences.Count != 0)
            {
              // A project referencing only the base assembly gets every listed provider written,
              // each fully qualified with version, culture and token. The base name itself maps to
              // null in GetProviderTypeName and is skipped.
              bool needVersion = false;
              if (projectReferences.Count == 1 && projectReferences[0] == MISHDesignerAssemblyName)
              {
                projectReferences = new List<string>(ProviderAssemblies);
                needVersion = true;
              }

              const string fileName = "licenses.licx";

              object licxProjectItem = null;
              // On return, licxProjectItem is the container to use: the parent of an existing licx
              // file, else a Properties folder item, else the project itself.
              string filePath = GetProjectPath(project, fileName, ref licxProjectItem);

              bool licxExists = filePath != null;

              // When the container's FullPath is missing or empty, this project is left untouched.
              string parentPath = GetFileName(licxProjectItem);

              if (!string.IsNullOrEmpty(parentPath))
              {

                if (parentPath[parentPath.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                  parentPath += System.IO.Path.DirectorySeparatorChar;

                // An existing file keeps the path where it was found; a new one goes into the
                // container's folder.
                if (filePath == null)
                  filePath = parentPath + fileName;

                System.IO.FileAttributes attr = System.IO.FileAttributes.Normal;

                string fileContent = "";
                string[] currentList = new string[0];

                bool anyChangesNeeded = false;

                if (System.IO.File.Exists(filePath))
                {
                  using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open))
                  {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(fs))
                    {
                      string content = sr.ReadToEnd();

                      // Splitting on CR and LF with RemoveEmptyEntries drops blank lines, so any
                      // rewrite emits the kept lines joined by CRLF.
                      currentList = content.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                  }
                }

                try
                {
                  foreach (string curr in currentList)
                  {
                    if (fileContent != "")
                      fileContent += "\r\n";
                    fileContent += curr;
                  }

                  // An entry counts as present when any trimmed line starts with its type name. A
                  // line carrying a different version suffix therefore is not duplicated.
                  foreach (string target in projectReferences)
                  {
                    string asmName = GetProviderTypeName(target);
                    if (asmName != null)
                    {
                      bool alreadyExists = false;
                      foreach (string curr in currentList)
                      {
                        if (curr.Trim().StartsWith(asmName))
                        {
                          alreadyExists = true;
                          break;
                        }
                      }
                      if (!alreadyExists)
                      {
                        if (fileContent != "")
                          fileContent += "\r\n";
                        fileContent += asmName;
                        if (needVersion)
                          fileContent += ", Version=" + _mishAssemblyVer + ", Culture=neutral, PublicKeyToken=09AF7300EEC23701";
                        anyChangesNeeded = true;
                      }
                    }
                  }

                  // continue moves on to the next project; the finally below still runs.
                  if (fileContent == "")
                    continue;

                  // The file is rewritten only when at least one line was added; otherwise it
                  // stays byte-for-byte as it was.
                  if (anyChangesNeeded)
                  {
                    // Attributes such as read-only are cleared so File.Create can overwrite the
                    // file, and the finally block restores them. For a new file, attr stays Normal
                    // and nothing is restored.
                    if (System.IO.File.Exists(filePath))
                    {
                      attr = System.IO.File.GetAttributes(filePath);
                      System.IO.File.SetAttributes(filePath, System.IO.FileAttributes.Normal);
                    }

                    System.IO.FileStream fs = System.IO.File.Create(filePath);
                    if (fs == null)
                      continue;

                    try
                    {
                      // On .NET Framework, Encoding.Default is the system ANSI code page.
                      byte[] info = Encoding.Default.GetBytes(fileContent);
                      fs.Write(info, 0, info.Length);
                    }
                    finally
                    {
                      fs.Close();
                    }
                  }
                }
                finally
                {
                  if (attr != System.IO.FileAttributes.Normal)
                    System.IO.File.SetAttributes(filePath, attr);
                }

                // Only a file that was not already part of the project is added, under the
                // container chosen earlier.
                if (!licxExists)
                {
                  ProjectItem item = AddProjectItem(licxProjectItem, filePath);
                  if (item != null)
                  {
                    for (int i = 1; i <= item.Properties.Count; i++)
                    {
                      Property prop = item.Properties.Item(i);
                      if (prop.Name == "BuildAction")
                      {
                        prop.Value = 3; // EmbeddedResource
                        break;
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Adds under a Project or a ProjectItem; any other object yields null.
    /// </summary>
    private ProjectItem AddProjectItem(object itemToAddTo, string filePath)
    {
      Project project = itemToAddTo as Project;
      if (project != null)
        return project.ProjectItems.AddFromFile(filePath);

      ProjectItem item = itemToAddTo as ProjectItem;
      if (item != null)
        return item.ProjectItems.AddFromFile(filePath);

      return null;
    }

    /// <summary>
    /// Scans all properties for FullPath, and the last match wins. Returns null for other object
    /// kinds or when the property is absent.
    /// </summary>
    private string GetFileName(object projectOrProjectItem)
    {
      string FullPath = null;

      Project project = projectOrProjectItem as Project;
      if (project != null)
      {
        for (int i = 1; i <= project.Properties.Count; i++)
        {
          Property prop = project.Properties.Item(i);
          if (prop.Name == "FullPath")
            FullPath = (string)prop.Value;
        }
        return FullPath;
      }
      else
      {
        ProjectItem item = projectOrProjectItem as ProjectItem;
        if (item != null)
        {
          for (int i = 1; i <= item.Properties.Count; i++)
          {
            Property prop = item.Properties.Item(i);
            if (prop.Name == "FullPath")
              FullPath = (string)prop.Value;
          }
          return FullPath;
        }
      }
      return FullPath;
    }

    /// <summary>
    /// Walks the top-level items and stops once both the licx path and a Properties container are
    /// known. If no container was set, it falls back to the project itself.
    /// </summary>
    private static string GetProjectPath(Project project, string projectItemName, ref object parentProjectItem)
    {
      string Result = null;
      for (int i = 1; i <= project.ProjectItems.Count; i++)
      {
        ProjectItem item = project.ProjectItems.Item(i);
        if (Result == null)
          Result = GetProjectPath(project, item, projectItemName, ref parentProjectItem);

        // An item becomes the container only when its Kind equals this GUID string and its name is
        // Properties.
        if (parentProjectItem == null && item.Kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" && item.Name == "Properties")
        {
          parentProjectItem = item;
        }

        if (Result != null && parentProjectItem != null)
          break;
      }
      if (parentProjectItem == null)
        parentProjectItem = project;
      return Result;
    }

    /// <summary>
    /// Searches depth-first: it checks the item's own file names first, then recurses into its
    /// children, passing the item as sender. A match is a case-insensitive suffix, so
    /// "mylicenses.licx" also matches. A match sets the container to sender (the project, at top
    /// level) and overrides any Properties item already chosen.
    /// </summary>
    private static string GetProjectPath(object sender, ProjectItem projectItem, string projectItemName, ref object parentProjectItem)
    {
      for (int i = 1; i <= projectItem.FileCount; i++)
      {
        // This test sits inside the file loop, so here it only applies to items with at least one
        // file.
        if (parentProjectItem == null && projectItem.Kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" && projectItem.Name == "Properties")
        {
          parentProjectItem = projectItem;
        }

        string fileName = projectItem.get_FileNames((short)i);
        var cmp = CultureInfo.InvariantCulture.CompareInfo;

        if (cmp.IsSuffix(fileName, projectItemName, CompareOptions.IgnoreCase))
        {
          parentProjectItem = sender;

          return fileName;
        }
      }
      for (int i = 1; i <= projectItem.ProjectItems.Count; i++)
      {
        string Result = GetProjectPath(projectItem, projectItem.ProjectItems.Item(i), projectItemName, ref parentProjectItem);
        if (Result != null)
          return Result;
      }
      return null;
    }
  }
}
