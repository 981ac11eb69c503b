using System.Collections.Generic;

namespace Devart.Common.Vs.DDEX
{
  internal static class QualifiedNameSplitter
  {
    /// <summary>
    /// Splits a dotted name at the dots outside double quotes; quotes stay with their part, so
    /// "PKG"."P.Q" gives "PKG" and "P.Q" quoted.
    /// </summary>
    public static string[] Split(string name)
    {
      List<string> parts = new List<string>();
      bool quoted = false;
      int start = 0;
      for (int i = 0; i <= name.Length; i++)
      {
        if (i == name.Length || (name[i] == '.' && !quoted))
        {
          if (i > start)
            parts.Add(name.Substring(start, i - start));
          start = i + 1;
        }
        else if (name[i] == '"')
          quoted = !quoted;
      }
      return parts.ToArray();
    }
  }
}
