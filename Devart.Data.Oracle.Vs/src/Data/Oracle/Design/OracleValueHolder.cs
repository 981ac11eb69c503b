/*
 * Holds one parameter element as a native value together with the Oracle type used to parse it. It
 * converts to display strings, and back from them, through OracleUtils. A null string clears the
 * value, and for Array and Table types the string is stored as it is, without conversion.
 */
using System;

namespace Devart.Data.Oracle.Design
{
  internal class OracleValueHolder
  {
    private OracleDbType oracleDbType;
    private object nativeValue;

    public OracleValueHolder(OracleDbType oracleDbType, object nativeValue)
    {
      this.oracleDbType = oracleDbType;
      this.nativeValue = nativeValue;
    }

    internal object GetRawValue()
    {
      return nativeValue;
    }

    internal void SetRawValue(object value)
    {
      nativeValue = value;
    }

    public string GetStringValue()
    {
      return OracleUtils.OracleValueToString(nativeValue);
    }

    public void SetStringValue(string value)
    {
      if (value == null)
      {
        nativeValue = null;
        return;
      }
      if (oracleDbType == OracleDbType.Array || oracleDbType == OracleDbType.Table)
      {
        nativeValue = value;
        return;
      }
      nativeValue = OracleUtils.ObjectToOracleValue(value, oracleDbType);
    }
  }
}
