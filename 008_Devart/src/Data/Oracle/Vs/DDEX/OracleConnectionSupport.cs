using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace Devart.Data.Oracle.Vs.DDEX
{
  /// <summary>
  /// The schema browser's connection to Oracle: its provider object is an OracleConnection.
  /// </summary>
  internal class OracleConnectionSupport : AdoDotNetConnectionSupport
  {
    public OracleConnectionSupport()
      : base(new OracleConnection())
    {
    }
  }

  internal class OracleConnectionProperties : AdoDotNetConnectionProperties
  {
  }

  internal class OracleConnectionUIControl : DataConnectionUIControl
  {
  }
}
