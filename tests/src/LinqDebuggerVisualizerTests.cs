/*
 * Checks the SQL token tables and the Token types of the LINQ debugger visualizer assembly, then
 * shows QueryTextVisualizer through VisualizerDevelopmentHost and reads what its window displays
 * via WinFormsDriver.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data.Linq.DebuggerVisualizer;
using Microsoft.VisualStudio.DebuggerVisualizers;
using Xunit;

namespace Tests
{
	public class LinqDebuggerVisualizerTests
	{
		[Theory]
		[InlineData("select", SqlTokens.SelectKeyword)]
		[InlineData("Left", SqlTokens.LeftKeyword)]
		[InlineData("USING", SqlTokens.UsingKeyword)]
		public void KeywordMapIgnoresCase(string text, int code)
		{
			// Mixed-case spellings all find the same code, so KeywordMap lookups ignore case.
			Assert.Equal(code, (int)SqlTokens.KeywordMap[text]);
		}

		[Fact]
		public void SymbolsAndKeywordsKeepTheirRanges()
		{
			Assert.Equal(SqlTokens.OpenParen, (int)SqlTokens.SymbolMap["("]);
			Assert.Equal(SqlTokens.Equals, (int)SqlTokens.SymbolMap["="]);
			Assert.All(SqlTokens.SymbolMap.Values.Cast<int>(), code => Assert.InRange(code, 1000, 1999));
			Assert.All(SqlTokens.KeywordMap.Values.Cast<int>(), code => Assert.InRange(code, 2000, 2999));
			// A word missing from the map gives null from the indexer instead of throwing.
			Assert.Null(SqlTokens.KeywordMap["LIMIT"]);
		}

		[Fact]
		public void OptionFlagsCombineAndCachesStartEmpty()
		{
			// Option1 | Option3 equals 5, so the two flags are the distinct bits 1 and 4.
			Assert.Equal(5, (int)(ValueOptions.Option1 | ValueOptions.Option3));
			Assert.Empty(ErrorCodes.MessageCache);
			Assert.Empty(ErrorCodes.ErrorTextCache);
		}

		[Fact]
		public void TokenMeasuresFromItsStartPosition()
		{
			Token token = new Token(TokenKind.Kind1, "abc", 2, 5, 6, 1, 7);
			Assert.Equal(1, token.Start);
			Assert.Equal(7, token.End);
			// The expected lengths equal the third number minus Start: 6 − 1 = 5 here, and 6 − 3 =
			// 3 and 6 − 8 = −2 for the spanned tokens.
			Assert.Equal(5, token.Length);
			Assert.Equal(4, token.ValueLength);
			Assert.Equal("", Token.NullToken.ToString());
		}

		[Fact]
		public void SpannedTokenMeasuresFromItsSpan()
		{
			// The two extra arguments, 3 and 8, take the place of Start and End.
			Token token = new SpannedToken(TokenKind.Kind1, "abc", 2, 5, 6, 1, 7, 3, 8);
			Assert.Equal(3, token.Start);
			Assert.Equal(8, token.End);
			Assert.Equal(3, token.Length);
			Assert.Equal(-2, new SpannedToken(TokenKind.Kind1, "", 0, 0, 6, 0, 0, 8, 9).Length);
		}

		[Fact]
		public void VisualizerShowsQueryTextInDialog()
		{
			string shown = WinFormsDriver.WhileShown(
				() => new VisualizerDevelopmentHost("SELECT * FROM dual", typeof(QueryTextVisualizer)).ShowVisualizer(),
				form => form is SqlVisualizerForm ? form.Controls.OfType<TextBox>().Single().Text : null);
			Assert.Equal("SELECT * FROM dual", shown);
		}

		[Fact]
		public void VisualizerShowsExceptionMessageInErrorBox()
		{
			// Passing an exception instead of a string makes the visualizer show its message in a
			// form titled Error.
			string shown = WinFormsDriver.WhileShown(
				() => new VisualizerDevelopmentHost(new InvalidOperationException("ORA-00942"), typeof(QueryTextVisualizer)).ShowVisualizer(),
				form => form.Text == "Error" ? WinFormsDriver.AllText(form) : null);
			Assert.Contains("ORA-00942", shown);
		}
	}
}
