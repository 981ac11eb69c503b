using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;

namespace Devart.Common.Entity.Migrations
{
  /// <summary>
  /// Base of the option objects that a migration passes as EF's anonymousArguments; EF hands their
  /// properties on as the operation's name/value pairs.
  /// </summary>
  public abstract class OperationConfiguration
  {
  }

  /// <summary>
  /// Reads the name/value pairs attached to a migration operation.
  /// </summary>
  internal static class MigrationOperationValues
  {
    public static bool HasMetadata(MigrationOperation op)
    {
      return op.AnonymousArguments != null && op.AnonymousArguments.Count > 0;
    }

    public static bool HasMetadataValue(MigrationOperation op, string name)
    {
      return HasMetadata(op) && op.AnonymousArguments.ContainsKey(name);
    }

    public static object ReadMetadataValue(MigrationOperation op, string name)
    {
      return op.AnonymousArguments[name];
    }

    /// <summary>
    /// Gives the value under the name, or the default when the name is absent.
    /// </summary>
    public static T ReadMetadataValue<T>(MigrationOperation op, string name, T @default)
    {
      return HasMetadataValue(op, name) ? (T)ReadMetadataValue(op, name) : @default;
    }

    public static bool ReadBooleanMetadataValue(MigrationOperation op, string name, bool @default)
    {
      return ReadMetadataValue(op, name, @default);
    }

    public static string ReadStringMetadataValue(MigrationOperation op, string name, string @default)
    {
      return ReadMetadataValue(op, name, @default);
    }
  }
}
