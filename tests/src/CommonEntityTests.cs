/*
 * Checks the defaults of EntityFactoryBase through a subclass that overrides nothing: what each
 * Create method returns, and that the created action hands itself to a visitor.
 */
using System.Collections.Generic;
using Devart.Common.Entity;
using Xunit;

namespace Tests
{
	public class CommonEntityTests
	{
		private class ProviderFactory : EntityFactoryBase
		{
		}

		private class RecordingVisitor : IVisitor
		{
			public readonly List<DbAction> Visited = new List<DbAction>();

			public void Visit(DbAction action)
			{
				Visited.Add(action);
			}
		}

		[Fact]
		public void FactoryCreatesObjectsAndActionAcceptsVisitor()
		{
			EntityFactoryBase factory = new ProviderFactory();
			Assert.IsType<ConnectionInfo>(factory.CreateConnection());
			Assert.IsType<CacheBase>(factory.CreateCache());
			// Two calls must give two distinct objects, so settings are built fresh on each call.
			Assert.NotSame(factory.CreateSettings(), factory.CreateSettings());

			DbAction action = factory.CreateAction();
			RecordingVisitor visitor = new RecordingVisitor();
			action.Accept(visitor);
			Assert.Same(action, Assert.Single(visitor.Visited));
			Assert.Equal(DbActionType.Create, action.ActionType);
		}
	}
}
