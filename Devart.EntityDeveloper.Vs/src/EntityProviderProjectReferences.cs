/*
 * Works out which provider assemblies a project needs for an entity model and how the provider's
 * Entity Framework classes are named. GetModelReferences picks the provider name from the model's
 * connection, or from its model-first settings, and passes it with the model's Entity Framework
 * version to includeDevartAssemblies. That method maps the version to a subfolder and an
 * assembly-name suffix, then collects the matching files from the provider's install folder.
 * GetDevartProviderAssemblyName uses the same mapping to return one assembly's full display name,
 * and GetDevartEntityProviderServiceClass maps a provider invariant name to its provider-services
 * class name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EntityDeveloper;
using EntityDeveloper.EntityFramework;
using System.Reflection;

namespace Devart.EntityDeveloper.Vs
{
  internal class EntityProviderProjectReferences
  {
    /// <summary>
    /// Returns simple assembly names and full file paths in one list. An unrecognised provider, or
    /// a provider folder that is missing on disk, gives an empty list rather than an error.
    /// </summary>
    public static ICollection<string> GetModelReferences(EntityContextModel model)
    {
      List<string> references = new List<string>();

      // The connection's provider wins; the model-first target provider is used only when there is
      // no connection or its provider name is null or empty.
      string providerName = null;
      if (model.Connection != null)
        providerName = model.Connection.ProviderName;

      if (String.IsNullOrEmpty(providerName))
        providerName = model.Settings.ModelFirstSettings.TargetProviderName;

      // Only a provider that ProvidersManager recognises adds references. Any other provider name,
      // including null, leaves the list empty.
      if (ProvidersManager.IsDevartProvider(providerName))
        includeDevartAssemblies(references, providerName, model.Settings.EntityFrameworkVersion);

      return references;
    }

    /// <summary>
    /// Appends to the caller's list. Nothing is added unless both the provider folder and its
    /// version subfolder exist, so a partly installed provider adds nothing at all.
    /// </summary>
    static void includeDevartAssemblies(List<string> references, string invariantName, EntityFrameworkVersion entityFrameworkVersion)
    {
      string providerFolder = ProvidersManager.GetDevartProviderFolder(invariantName);
      if (String.IsNullOrEmpty(providerFolder))
        return;
      // This starting value is replaced in every branch that does not throw.
      string devartProviderAssemblyName = invariantName + ".Entity.EF6";

      string frameworkPath;
      switch (entityFrameworkVersion)
      {
        case EntityFrameworkVersion.EF1:
          {
            frameworkPath = "\\Entity\\EF1";
            devartProviderAssemblyName = invariantName + ".Entity.EF1";
            break;
          }
        case EntityFrameworkVersion.EF4:
          {
            frameworkPath = "\\Entity\\EF4";
            devartProviderAssemblyName = invariantName + ".Entity.EF4";
            break;
          }
        // For provider P and EF5, only the one provider named in the test gets an EF5 subfolder
        // and the suffix "P.Entity.EF5". Every other provider falls back to the EF4 subfolder and
        // the suffix "P.Entity.EF4".
        case EntityFrameworkVersion.EF5:
          {
            if (invariantName == "Devart.Data.Oracle")
            {
              frameworkPath = "\\Entity\\EF5";
              devartProviderAssemblyName = invariantName + ".Entity.EF5";
            }
            else
            {
              frameworkPath = "\\Entity\\EF4";
              devartProviderAssemblyName = invariantName + ".Entity.EF4";
            }
            break;
          }
        case EntityFrameworkVersion.EF6:
          {
            frameworkPath = "\\Entity\\EF6";
            devartProviderAssemblyName = invariantName + ".Entity.EF6";
            break;
          }
        // Any version value not listed above throws, so a newly added enum member must be handled
        // here and in GetDevartProviderAssemblyName.
        default:
          throw new InvalidOperationException("Unexpected EntityFrameworkVersion.");
      }

      // Plain concatenation, so the provider folder is expected to have no trailing separator. For
      // example, folder "F" and EF6 give "F\Entity\EF6".
      string providerEntityFolder = providerFolder + frameworkPath;
      if (!System.IO.Directory.Exists(providerEntityFolder))
        return;

      // The two base assembly names are added by name only, and only once the version subfolder
      // has been confirmed.
      references.Add("Devart.Data");
      references.Add(invariantName);

      DirectoryInfo providerEntityDirectory = new DirectoryInfo(providerEntityFolder);
      FileInfo[] providerFolderAssemblies = providerEntityDirectory.GetFiles();

      foreach (FileInfo providerAssembly in providerFolderAssemblies)
      {
        // This is a case-sensitive suffix test on the file name. Any file ending in, for example,
        // "P.Entity.EF6.dll" matches and is added with its full path.
        if (providerAssembly.Name.EndsWith(devartProviderAssemblyName + ".dll"))
          references.Add(providerAssembly.FullName);
      }
    }

    /// <summary>
    /// Returns the simple name, such as "P.Entity.EF4", when the provider folder or the assembly
    /// file is missing. When the file exists, returns the assembly's full display name read from
    /// it.
    /// </summary>
    public static string GetDevartProviderAssemblyName(string invariantName, EntityFrameworkVersion entityFrameworkVersion)
    {
      string providerFolder = ProvidersManager.GetDevartProviderFolder(invariantName);
      string devartProviderAssemblyName = invariantName + ".Entity.EF6";

      string frameworkPath;
      switch (entityFrameworkVersion)
      {
        case EntityFrameworkVersion.EF1:
          {
            frameworkPath = "\\Entity\\EF1";
            devartProviderAssemblyName = invariantName + ".Entity.EF1";
            break;
          }
        case EntityFrameworkVersion.EF4:
          {
            frameworkPath = "\\Entity\\EF4";
            devartProviderAssemblyName = invariantName + ".Entity.EF4";
            break;
          }
        case EntityFrameworkVersion.EF5:
          {
            if (invariantName == "Devart.Data.Oracle")
            {
              frameworkPath = "\\Entity\\EF5";
              devartProviderAssemblyName = invariantName + ".Entity.EF5";
            }
            else
            {
              frameworkPath = "\\Entity\\EF4";
              devartProviderAssemblyName = invariantName + ".Entity.EF4";
            }
            break;
          }
        case EntityFrameworkVersion.EF6:
          {
            frameworkPath = "\\Entity\\EF6";
            devartProviderAssemblyName = invariantName + ".Entity.EF6";
            break;
          }
        default:
          throw new InvalidOperationException("Unexpected EntityFrameworkVersion.");
      }

      // The switch runs before this check, so an unexpected version throws even when no provider
      // folder is found.
      if (String.IsNullOrEmpty(providerFolder))
        return devartProviderAssemblyName;

      string providerEntityFolder = providerFolder + frameworkPath;
      string providerAssemblyPath = Path.Combine(providerEntityFolder, devartProviderAssemblyName + ".dll");

      if (!File.Exists(providerAssemblyPath))
        return devartProviderAssemblyName;

      // The file's bytes are loaded into the current AppDomain only to read its AssemblyName. The
      // result includes version, culture and public key token.
      var providerAssembly = Assembly.Load(File.ReadAllBytes(providerAssemblyPath));
      return providerAssembly.GetName().FullName;
    }

    /// <summary>
    /// Builds the fully qualified provider-services type name from a fixed table. An invariant name
    /// not in the table throws an ArgumentException whose message is the text "invariantName".
    /// </summary>
    public static string GetDevartEntityProviderServiceClass(string invariantName)
    {
      string serviceName;
      switch (invariantName)
      {
        case "Devart.Data.Oracle":
          serviceName = "OracleEntityProviderServices";
          break;
        case "Devart.Data.MySql":
          serviceName = "MySqlEntityProviderServices";
          break;
        case "Devart.Data.PostgreSql":
          serviceName = "PgSqlEntityProviderServices";
          break;
        case "Devart.Data.SQLite":
          serviceName = "SQLiteEntityProviderServices";
          break;
        case "Devart.Data.DB2":
          serviceName = "DB2EntityProviderServices";
          break;
        case "Devart.Data.Salesforce":
          serviceName = "SalesforceEntityProviderServices";
          break;
        case "Devart.Data.Zoho":
          serviceName = "ZohoEntityProviderServices";
          break;
        case "Devart.Data.Sugar":
          serviceName = "SugarEntityProviderServices";
          break;
        case "Devart.Data.Dynamics":
          serviceName = "DynamicsEntityProviderServices";
          break;
        case "Devart.Data.MailChimp":
          serviceName = "MailChimpEntityProviderServices";
          break;
        case "Devart.Data.Magento":
          serviceName = "MagentoEntityProviderServices";
          break;
        case "Devart.Data.ExactTarget":
          serviceName = "ExactTargetEntityProviderServices";
          break;
        case "Devart.Data.FreshBooks":
          serviceName = "FreshBooksEntityProviderServices";
          break;
        case "Devart.Data.QuickBooks":
          serviceName = "QuickBooksEntityProviderServices";
          break;
        case "Devart.Data.Bigcommerce":
          serviceName = "BigcommerceEntityProviderServices";
          break;
        case "Devart.Data.BigQuery":
          serviceName = "BigQueryEntityProviderServices";
          break;
        default:
          throw new ArgumentException("invariantName");
      }
      // For invariant name N mapped to class S, the result is "N.Entity.S".
      return invariantName + ".Entity." + serviceName;
    }
  }
}
