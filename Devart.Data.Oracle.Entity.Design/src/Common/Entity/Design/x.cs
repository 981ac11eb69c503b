namespace Devart.Common.Entity.Design
{
  using System;

  /// <summary>
  /// Argument checks.
  /// </summary>
  internal static class x
  {
    /// <summary>
    /// The argument must not be null.
    /// </summary>
    public static void a(object value, string parameterName)
    {
      if (value == null)
        throw new ArgumentNullException(parameterName);
    }

    /// <summary>
    /// The string argument must be neither null nor empty.
    /// </summary>
    public static void b(string value, string parameterName)
    {
      a(value, parameterName);
      if (value.Length == 0)
        throw new ArgumentException("The string argument '" + parameterName + "' cannot be empty.", parameterName);
    }
  }
}
