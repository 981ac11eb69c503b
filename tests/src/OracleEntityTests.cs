/*
 * Checks the text-search DDL call builder. Arguments appear in call order, strings are quoted with
 * inner quotes doubled, nulls are written as NULL and booleans as TRUE or FALSE. The call is
 * wrapped in a BEGIN/END block even when it has no arguments.
 */
using Devart.Data.Oracle.Entity;
using Xunit;

namespace Tests
{
	public class OracleEntityTests
	{
		[Fact]
		public void CallTextListsArgumentsInOrder()
		{
			CtxDdlBuilder builder = new CtxDdlBuilder("ADD_INDEX");
			builder.AddStringArgument("set1");
			builder.AddBooleanArgument(false);
			builder.AddIntArgument(-7);
			builder.AddNullableIntArgument(3);
			Assert.Equal("BEGIN\n  CTX_DDL.ADD_INDEX('set1', FALSE, -7, 3);\nEND;", builder.ToString());
		}

		[Fact]
		public void QuotesAreDoubledAndNullsWrittenAsNull()
		{
			CtxDdlBuilder builder = new CtxDdlBuilder("P");
			builder.AddStringArgument("O'Brien");
			builder.AddStringArgument(null);
			builder.AddNullableIntArgument(null);
			Assert.Equal("BEGIN\n  CTX_DDL.P('O''Brien', NULL, NULL);\nEND;", builder.ToString());
			Assert.Equal("BEGIN\n  CTX_DDL.Q();\nEND;", new CtxDdlBuilder("Q").ToString());
		}
	}
}
