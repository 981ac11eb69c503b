/*
 * Declares DbActionType, an IVisitor with one Visit method taking a DbAction, and an abstract
 * DbActionBase whose kind is set once by its constructor and whose subclasses implement Accept.
 * The remaining classes declare no members; all but SettingsInfo and ContextInfo offer a static,
 * parameterless Create that returns a new instance on each call.
 */
namespace Devart.Common.Entity
{
	/// <summary>
	/// The kinds of work a DbActionBase stands for.
	/// </summary>
	internal enum DbActionType
	{
		/// <summary>
		/// Create is the only member, so it is also the value 0 that an unset DbActionType field
		/// holds.
		/// </summary>
		Create
	}

	internal interface IVisitor
	{
		void Visit(DbAction action);
	}

	internal abstract class DbActionBase
	{
		/// <summary>
		/// Protected, so only subclasses construct it, each passing its kind.
		/// </summary>
		protected DbActionBase(DbActionType actionType)
		{
			ActionType = actionType;
		}

		/// <summary>
		/// The private setter is used only by the constructor, so the kind never changes after
		/// construction.
		/// </summary>
		public DbActionType ActionType { get; private set; }

		public abstract void Accept(IVisitor visitor);
	}

	/// <summary>
	/// Create is the same as new ConnectionInfo(); the class holds no state, so instances differ
	/// only by reference, and the same holds for the classes below.
	/// </summary>
	internal class ConnectionInfo { public static ConnectionInfo Create() { return new ConnectionInfo(); } }

	internal class CommandInfo { public static CommandInfo Create() { return new CommandInfo(); } }

	internal class TransactionInfo { public static TransactionInfo Create() { return new TransactionInfo(); } }

	internal class ParameterInfo { public static ParameterInfo Create() { return new ParameterInfo(); } }

	internal class DataReaderBase { public static DataReaderBase Create() { return new DataReaderBase(); } }

	internal class SchemaInfo { public static SchemaInfo Create() { return new SchemaInfo(); } }

	internal class PropertyInfo { public static PropertyInfo Create() { return new PropertyInfo(); } }

	internal class DataAdapterBase { public static DataAdapterBase Create() { return new DataAdapterBase(); } }

	internal class CommandBuilderBase { public static CommandBuilderBase Create() { return new CommandBuilderBase(); } }

	internal class RowMapper { public static RowMapper Create() { return new RowMapper(); } }

	internal class ResultSetInfo { public static ResultSetInfo Create() { return new ResultSetInfo(); } }

	internal class SqlGeneratorBase { public static SqlGeneratorBase Create() { return new SqlGeneratorBase(); } }

	internal class ErrorHandler { public static ErrorHandler Create() { return new ErrorHandler(); } }

	internal class MetadataInfo { public static MetadataInfo Create() { return new MetadataInfo(); } }

	internal class QueryBuilder { public static QueryBuilder Create() { return new QueryBuilder(); } }

	internal class Locator { public static Locator Create() { return new Locator(); } }

	internal class SessionState { public static SessionState Create() { return new SessionState(); } }

	internal class EventArgsBase { public static EventArgsBase Create() { return new EventArgsBase(); } }

	internal class Logger { public static Logger Create() { return new Logger(); } }

	internal class Descriptor { public static Descriptor Create() { return new Descriptor(); } }

	internal class Validator { public static Validator Create() { return new Validator(); } }

	internal class TypeConverter { public static TypeConverter Create() { return new TypeConverter(); } }

	/// <summary>
	/// SettingsInfo and ContextInfo have no Create; their implicit public parameterless constructor
	/// is the only way to get one.
	/// </summary>
	internal class SettingsInfo { }

	internal class ContextInfo { }

	internal class OptionsInfo { public static OptionsInfo Create() { return new OptionsInfo(); } }

	internal class Serializer { public static Serializer Create() { return new Serializer(); } }

	internal class CacheBase { public static CacheBase Create() { return new CacheBase(); } }
}
