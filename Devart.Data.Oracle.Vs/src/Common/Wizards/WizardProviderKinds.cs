/*
 * A flags enum of wizard source providers, where each value is its own bit so kinds can be
 * combined.
 */
using System;

namespace Devart.Common.Wizards
{
  [Flags]
  internal enum WizardProviderKinds
  {
    Odbc = 1,
    OleDb = 2,
    MicrosoftOracleClient = 4,
    OracleOdpNet = 8,
    OracleManagedOdpNet = 16,
    SqlClient = 32,
    DB2 = 64,
  }
}
