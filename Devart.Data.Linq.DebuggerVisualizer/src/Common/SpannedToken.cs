/*
 * A token that reports its own span: Start and End return the spanStart and spanEnd passed in,
 * while the base offsets stay stored; a delegate type turns a piece of source text into a value.
 */
namespace Devart.Common
{
	#region Fragments

	internal class SpannedToken : Token
	{
		private readonly int spanEnd;
		private readonly int spanStart;

		public SpannedToken(TokenKind kind, object value, int valueStart, int valueEnd, int contentEnd, int startPosition,
			int endPosition, int spanStart, int spanEnd)
			: base(kind, value, valueStart, valueEnd, contentEnd, startPosition, endPosition)
		{
			this.spanStart = spanStart;
			this.spanEnd = spanEnd;
		}

		public override int Start
		{
			get { return spanStart; }
		}

		public override int End
		{
			get { return spanEnd; }
		}

		public override int Length
		{
			// Measured from spanStart to ContentEnd, e.g. spanStart 3 and ContentEnd 10 give 7.
			get { return ContentEnd - spanStart; }
		}
	}
#endregion

	public delegate object ValueParser(string partOfSource);
}
