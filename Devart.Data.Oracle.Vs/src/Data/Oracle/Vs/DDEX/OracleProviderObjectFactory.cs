/*
 * Gives the Visual Studio data designer the provider's own connection dialog control, connection
 * properties and connection support objects when it asks for those types; any other requested type
 * is created by the ADO.NET base factory.
 */
using System;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using System.Runtime.InteropServices;
using Devart.Data.Oracle;

namespace Devart.Data.Oracle.Vs.DDEX
{
  /// <summary>
  /// Implementation of the ProviderSchemaFactory for the Oracle Provider.
  /// </summary>
  [GuidAttribute("E9E1B6A3-544F-49D2-9D15-A29B0B2BD6F5")]
  internal class OracleProviderObjectFactory : AdoDotNetProviderObjectFactory
  {
    public OracleProviderObjectFactory () {}
    /// <summary>
    /// Types are compared exactly, so a request for a subclass of these types goes to the base
    /// factory.
    /// </summary>
    public override object CreateObject (Type objType)
    {
      if (objType == typeof (DataConnectionUIControl))
        return new OracleConnectionUIControl ();
      if (objType == typeof(DataConnectionProperties))
        return new OracleConnectionProperties();
      if (objType == typeof(DataConnectionSupport)) 
        return new OracleConnectionSupport();
      return base.CreateObject (objType);
    }
  }
}
