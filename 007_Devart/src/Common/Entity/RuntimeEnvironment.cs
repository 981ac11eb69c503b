namespace Devart.Common.Entity
{
  internal enum ExecutionMode
  {
    RunTime,
    DesignTime
  }

  /// <summary>
  /// Tells whether the provider runs inside an application or inside a design-time host (the IDE
  /// or the EF tools), which sets the mode when it loads the provider.
  /// </summary>
  public static class RuntimeEnvironment
  {
    private static bool _designTime;

    public static bool DesignTime
    {
      get { return _designTime; }
      set { _designTime = value; }
    }

    internal static ExecutionMode GetExecutionMode()
    {
      return _designTime ? ExecutionMode.DesignTime : ExecutionMode.RunTime;
    }
  }
}
