/*
 * Creates one of each provider object through a factory subclass and prints the runtime type name
 * of each. Then it hands a created action a visitor that prints the action's type and ActionType.
 */
using System;
using Devart.Common.Entity;

namespace Examples
{
	/// <summary>
	/// The library's caller subclasses the factory, creates objects through it and visits an
	/// action.
	/// </summary>
	internal static class CommonEntity
	{
		/// <summary>
		/// The subclass adds nothing, so every Create method called below runs as EntityFactoryBase
		/// defines it.
		/// </summary>
		private class ProviderFactory : EntityFactoryBase
		{
		}

		private class PrintingVisitor : IVisitor
		{
			public void Visit(DbAction action)
			{
				Console.WriteLine("visited {0} ({1})", action.GetType().Name, action.ActionType);
			}
		}

		public static void Factory(string[] args)
		{
			EntityFactoryBase factory = new ProviderFactory();
			object[] created =
			{
				factory.CreateConnection(), factory.CreateCommand(), factory.CreateTransaction(), factory.CreateParameter(),
				factory.CreateDataReader(), factory.CreateSchema(), factory.CreateProperty(), factory.CreateDataAdapter(),
				factory.CreateCommandBuilder(), factory.CreateRowMapper(), factory.CreateResultSet(), factory.CreateSqlGenerator(),
				factory.CreateErrorHandler(), factory.CreateMetadata(), factory.CreateQueryBuilder(), factory.CreateLocator(),
				factory.CreateSessionState(), factory.CreateEventArgs(), factory.CreateLogger(), factory.CreateDescriptor(),
				factory.CreateValidator(), factory.CreateTypeConverter(), factory.CreateSettings(), factory.CreateContext(),
				factory.CreateOptions(), factory.CreateSerializer(), factory.CreateCache()
			};
			// GetType gives the runtime class, so each line shows which concrete type the base
			// factory produced for that call.
			foreach (object item in created)
				Console.WriteLine("created {0}", item.GetType().Name);
			factory.CreateAction().Accept(new PrintingVisitor());
		}
	}
}
