/*
 * Immutable token record holding a kind, a value and its source offsets; Start, End and Length are
 * virtual so a subclass can report another span, and two shared sentinels stand for an empty and a
 * null token.
 */
namespace Devart.Common
{
	/// <summary>
	/// Token categories; only Empty and Null are used here, by the EmptyToken and NullToken
	/// sentinels.
	/// </summary>
	internal enum TokenKind
	{
		Kind0 = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
		Kind4 = 4,
		Kind5 = 5,
		Kind6 = 6,
		Kind7 = 7,
		Empty = 8,
		Null = 9,
		Kind10 = 10
	}

	internal class Token
	{
		/// <summary>
		/// Both sentinels have all offsets zero; ToString returns an empty string for either, since
		/// a null Value maps to string.Empty.
		/// </summary>
		public static Token EmptyToken = new Token(TokenKind.Empty, "", 0, 0, 0, 0, 0);
		public static Token NullToken = new Token(TokenKind.Null, null, 0, 0, 0, 0, 0);

		public readonly TokenKind Kind;
		public readonly object Value;
		public readonly int ValueStart;
		public readonly int ValueEnd;
		public readonly int ContentEnd;
		public readonly int StartPosition;
		public readonly int EndPosition;

		public Token(TokenKind kind, object value, int valueStart, int valueEnd, int contentEnd, int startPosition,
			int endPosition)
		{
			Kind = kind;
			Value = value;
			ValueStart = valueStart;
			ValueEnd = valueEnd;
			ContentEnd = contentEnd;
			StartPosition = startPosition;
			EndPosition = endPosition;
		}

		public override string ToString()
		{
			if (Value == null)
				return string.Empty;
			return Value.ToString();
		}

		public int ValueLength
		{
			get { return ValueEnd - StartPosition; }
		}

		public virtual int Start
		{
			get { return StartPosition; }
		}

		public virtual int End
		{
			get { return EndPosition; }
		}

		public virtual int Length
		{
			// Length counts from StartPosition to ContentEnd, not to EndPosition.
			get { return ContentEnd - StartPosition; }
		}
	}
}
