/*
 * Supplies the provider's objects through one abstract factory whose virtual Create methods each
 * return a default instance. Most delegate to the product type's static Create, so a subclass can
 * substitute its own type by overriding a single method. DbAction shows the product side of this
 * pattern: a protected constructor plus a static Create marked Obsolete, so direct calls compile
 * with a warning.
 */
#region Using Directives

using System;

#endregion

namespace Devart.Common.Entity
{
	/// <summary>
	/// Provides overridable factory methods for the objects used by the provider.
	/// </summary>
	internal abstract class EntityFactoryBase
	{
		/// <summary>
		/// Shared text for Obsolete attributes; it must be a const because attribute arguments have
		/// to be compile-time constants.
		/// </summary>
		internal const string ConstructorWarning = "Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.";

		/// <summary>
		/// Protected, so only derived factories can be constructed; the class is abstract in any
		/// case.
		/// </summary>
		protected EntityFactoryBase()
		{
		}

		public virtual ConnectionInfo CreateConnection() { return ConnectionInfo.Create(); }

		public virtual DbAction CreateAction() { return DbAction.Create(); }

		public virtual CommandInfo CreateCommand() { return CommandInfo.Create(); }

		public virtual TransactionInfo CreateTransaction() { return TransactionInfo.Create(); }

		public virtual ParameterInfo CreateParameter() { return ParameterInfo.Create(); }

		public virtual DataReaderBase CreateDataReader() { return DataReaderBase.Create(); }

		public virtual SchemaInfo CreateSchema() { return SchemaInfo.Create(); }

		public virtual PropertyInfo CreateProperty() { return PropertyInfo.Create(); }

		public virtual DataAdapterBase CreateDataAdapter() { return DataAdapterBase.Create(); }

		public virtual CommandBuilderBase CreateCommandBuilder() { return CommandBuilderBase.Create(); }

		public virtual RowMapper CreateRowMapper() { return RowMapper.Create(); }

		public virtual ResultSetInfo CreateResultSet() { return ResultSetInfo.Create(); }

		public virtual SqlGeneratorBase CreateSqlGenerator() { return SqlGeneratorBase.Create(); }

		public virtual ErrorHandler CreateErrorHandler() { return ErrorHandler.Create(); }

		public virtual MetadataInfo CreateMetadata() { return MetadataInfo.Create(); }

		public virtual QueryBuilder CreateQueryBuilder() { return QueryBuilder.Create(); }

		public virtual Locator CreateLocator() { return Locator.Create(); }

		public virtual SessionState CreateSessionState() { return SessionState.Create(); }

		public virtual EventArgsBase CreateEventArgs() { return EventArgsBase.Create(); }

		public virtual Logger CreateLogger() { return Logger.Create(); }

		public virtual Descriptor CreateDescriptor() { return Descriptor.Create(); }

		public virtual Validator CreateValidator() { return Validator.Create(); }

		public virtual TypeConverter CreateTypeConverter() { return TypeConverter.Create(); }

		/// <summary>
		/// SettingsInfo and ContextInfo are built with their constructors directly rather than
		/// through a static Create.
		/// </summary>
		public virtual SettingsInfo CreateSettings() { return new SettingsInfo(); }

		public virtual ContextInfo CreateContext() { return new ContextInfo(); }

		public virtual OptionsInfo CreateOptions() { return OptionsInfo.Create(); }

		public virtual Serializer CreateSerializer() { return Serializer.Create(); }

		public virtual CacheBase CreateCache() { return CacheBase.Create(); }
	}

	internal class DbAction : DbActionBase
	{
		/// <summary>
		/// Protected, so outside code can get an instance only through Create or a subclass; every
		/// instance passes DbActionType.Create to the base.
		/// </summary>
		protected DbAction()
			: base(DbActionType.Create) {}

		#region Static Common Methods

		/// <summary>
		/// Each call site of this method compiles with a warning carrying ConstructorWarning.
		/// </summary>
		[Obsolete(EntityFactoryBase.ConstructorWarning)]
		public static DbAction Create() { return new DbAction(); }
		#endregion

		public override void Accept(IVisitor visitor)
		{
			// Because this is typed as DbAction here, overload resolution passes the visitor the
			// concrete type rather than the base class.
			visitor.Visit(this);
		}
	}
}
