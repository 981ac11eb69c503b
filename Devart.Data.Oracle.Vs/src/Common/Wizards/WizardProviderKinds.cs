using System;

namespace Devart.Common.Wizards
{
  /// <summary>
  /// Each member is a distinct bit, so kinds can be OR-ed together into one selection.
  /// </summary>
  [Flags]
  internal enum WizardProviderKinds
  {
    Native = 1,
    Legacy = 2,
    MicrosoftOracleClient = 4,
    OracleOdpNet = 8,
    OracleManagedOdpNet = 16,
    Extra = 32,
    Other = 64,
  }
}
