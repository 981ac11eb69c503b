namespace Devart.Common.Entity.Design
{
  using System;

  /// <summary>
  /// Argument checks.
  /// </summary>
  internal static class Check
  {
    /// <summary>
    /// The argument must not be null.
    /// </summary>
    public static void NotNull(object value, string parameterName)
    {
      if (value == null)
        throw new ArgumentNullException(parameterName);
    }

    /// <summary>
    /// The string argument must be neither null nor empty.
    /// </summary>
    public static void NotEmpty(string value, string parameterName)
    {
      NotNull(value, parameterName);
      if (value.Length == 0)
        throw new ArgumentException("The string argument '" + parameterName + "' cannot be empty.", parameterName);
    }
  }
}
