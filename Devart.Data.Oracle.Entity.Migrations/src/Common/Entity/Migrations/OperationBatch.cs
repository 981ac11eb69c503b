using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;

namespace Devart.Common.Entity.Migrations
{
  /// <summary>
  /// One call's worth of migration operations, stamped with the time it was made.
  /// </summary>
  internal abstract class OperationBatch
  {
    private readonly DateTime _timestamp = DateTime.UtcNow;

    public DateTime GetTimestamp()
    {
      return _timestamp;
    }

    /// <summary>
    /// Keeps the operations in the order given; a null operation is refused.
    /// </summary>
    public virtual List<PreparedOperation> Prepare(IEnumerable<MigrationOperation> operations)
    {
      var prepared = new List<PreparedOperation>();
      foreach (MigrationOperation operation in operations)
      {
        if (operation == null)
          throw new ArgumentException("A migration operation is null.", "operations");
        prepared.Add(new PreparedOperation(operation));
      }
      return prepared;
    }
  }

  internal class PreparedOperation
  {
    private readonly MigrationOperation _operation;

    public PreparedOperation(MigrationOperation operation)
    {
      _operation = operation;
    }

    public MigrationOperation Operation
    {
      get { return _operation; }
    }
  }
}
