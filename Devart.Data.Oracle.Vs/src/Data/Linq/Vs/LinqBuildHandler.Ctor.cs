using EnvDTE;

namespace Devart.Data.Linq.Vs
{
  internal partial class LinqBuildHandler
  {
    /// <summary>
    /// Keeps the IDE and writes the licence files when a build begins.
    /// </summary>
    public LinqBuildHandler(_DTE env)
    {
      _env = env;
      _mishAssemblyVer = "";
      BuildBeginHandler = WriteLicenseFiles;
    }
  }
}
