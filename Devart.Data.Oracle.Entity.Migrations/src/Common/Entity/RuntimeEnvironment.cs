using System;

namespace Devart.Common.Entity
{
  internal enum ExecutionMode
  {
    RunTime,
    DesignTime
  }

  /// <summary>
  /// Tells whether the provider runs inside an application or inside a design-time host: EF's
  /// tools (Update-Database and the other migration commands) run migrations in an application
  /// domain of their own, whose name begins with "MigrationsToolingFacade".
  /// </summary>
  internal static class RuntimeEnvironment
  {
    internal static ExecutionMode GetExecutionMode()
    {
      return AppDomain.CurrentDomain.FriendlyName.StartsWith("MigrationsToolingFacade", StringComparison.Ordinal) ? ExecutionMode.DesignTime : ExecutionMode.RunTime;
    }
  }
}
