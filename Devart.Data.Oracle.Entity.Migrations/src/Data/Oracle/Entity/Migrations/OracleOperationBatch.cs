using System;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  /// <summary>
  /// The batch of operations of one generator call against an Oracle server.
  /// </summary>
  internal class OracleOperationBatch : OperationBatch
  {
    internal OracleOperationBatch(OracleProviderManifest manifest, object operationState, object sessionState, object providerContext, DateTime lastRunTime)
    {
    }
  }
}
