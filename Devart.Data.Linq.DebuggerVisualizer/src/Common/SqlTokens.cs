/*
 * Numeric codes for SQL punctuation (1001 to 1010) and keywords (2001 to 2035), with two
 * case-insensitive tables from source text to those codes, filled once by the static constructor
 * before SqlTokens is first used. ErrorCodes holds further codes from 10001 and two caches that
 * start empty; ValueOptions is a set of single-bit flags.
 */
using System;
using System.Collections;

namespace Devart.Common
{
	internal class SqlTokens
	{
		/// <summary>
		/// Symbols use the 1000 range and keywords the 2000 range, so the two sets never share a
		/// value.
		/// </summary>
		public const int Asterisk = 1001;
		/// <summary>
		/// The new modifier is needed because a member named Equals hides the Equals inherited from
		/// object.
		/// </summary>
		public new const int Equals = 1002;
		public const int Colon = 1003;
		public const int Comma = 1004;
		public const int Minus = 1005;
		public const int Dot = 1006;
		public const int Slash = 1007;
		public const int CloseParen = 1008;
		public const int OpenParen = 1009;
		public const int Semicolon = 1010;
		public const int FromKeyword = 2001;
		public const int WhereKeyword = 2002;
		public const int OrderKeyword = 2003;
		public const int ByKeyword = 2004;
		public const int GroupKeyword = 2005;
		public const int UnionKeyword = 2006;
		public const int AsKeyword = 2007;
		public const int AllKeyword = 2008;
		public const int DistinctKeyword = 2009;
		public const int UniqueKeyword = 2010;
		public const int OnKeyword = 2011;
		public const int InnerKeyword = 2012;
		public const int LeftKeyword = 2013;
		public const int RightKeyword = 2014;
		public const int OuterKeyword = 2015;
		public const int JoinKeyword = 2016;
		public const int CrossKeyword = 2017;
		public const int NullKeyword = 2018;
		public const int OrKeyword = 2019;
		public const int AndKeyword = 2020;
		public const int IntoKeyword = 2021;
		public const int HavingKeyword = 2022;
		public const int FullKeyword = 2023;
		public const int UsingKeyword = 2024;
		public const int AlterKeyword = 2025;
		public const int CreateKeyword = 2026;
		public const int DropKeyword = 2027;
		public const int SelectKeyword = 2028;
		public const int InsertKeyword = 2029;
		public const int DeleteKeyword = 2030;
		public const int UpdateKeyword = 2031;
		public const int WithKeyword = 2032;
		public const int TruncateKeyword = 2033;
		public const int CommitKeyword = 2034;
		public const int RollbackKeyword = 2035;

		/// <summary>
		/// Both tables are public, static and writable, so one instance is shared by every caller;
		/// values are boxed ints and must be cast back to int after lookup.
		/// </summary>
		public static Hashtable SymbolMap;
		public static Hashtable KeywordMap;

		static SqlTokens()
		{
			// OrdinalIgnoreCase makes "select" and "SELECT" hit the same entry and compares
			// character by character, with no culture rules.
			SymbolMap = new Hashtable(StringComparer.OrdinalIgnoreCase);
			KeywordMap = new Hashtable(StringComparer.OrdinalIgnoreCase);

			// Hashtable.Add throws on a key already present, so each text may appear only once; a
			// throw here becomes a TypeInitializationException and leaves SqlTokens unusable.
			SymbolMap.Add("*", Asterisk);
			SymbolMap.Add("=", Equals);
			SymbolMap.Add(":", Colon);
			SymbolMap.Add(",", Comma);
			SymbolMap.Add("-", Minus);
			SymbolMap.Add(".", Dot);
			SymbolMap.Add("/", Slash);
			SymbolMap.Add("(", OpenParen);
			SymbolMap.Add(")", CloseParen);
			SymbolMap.Add(";", Semicolon);

			// Every keyword constant has an entry; phrases such as ORDER BY are stored as two
			// words, e.g. "order" looks up 2003 and "by" 2004.
			KeywordMap.Add("SELECT", SelectKeyword);
			KeywordMap.Add("INSERT", InsertKeyword);
			KeywordMap.Add("DELETE", DeleteKeyword);
			KeywordMap.Add("UPDATE", UpdateKeyword);
			KeywordMap.Add("WITH", WithKeyword);
			KeywordMap.Add("TRUNCATE", TruncateKeyword);
			KeywordMap.Add("COMMIT", CommitKeyword);
			KeywordMap.Add("ROLLBACK", RollbackKeyword);
			KeywordMap.Add("ALTER", AlterKeyword);
			KeywordMap.Add("CREATE", CreateKeyword);
			KeywordMap.Add("DROP", DropKeyword);
			KeywordMap.Add("FROM", FromKeyword);
			KeywordMap.Add("WHERE", WhereKeyword);
			KeywordMap.Add("ORDER", OrderKeyword);
			KeywordMap.Add("BY", ByKeyword);
			KeywordMap.Add("GROUP", GroupKeyword);
			KeywordMap.Add("UNION", UnionKeyword);
			KeywordMap.Add("AS", AsKeyword);
			KeywordMap.Add("ALL", AllKeyword);
			KeywordMap.Add("DISTINCT", DistinctKeyword);
			KeywordMap.Add("UNIQUE", UniqueKeyword);
			KeywordMap.Add("INNER", InnerKeyword);
			KeywordMap.Add("FULL", FullKeyword);
			KeywordMap.Add("LEFT", LeftKeyword);
			KeywordMap.Add("RIGHT", RightKeyword);
			KeywordMap.Add("OUTER", OuterKeyword);
			KeywordMap.Add("CROSS", CrossKeyword);
			KeywordMap.Add("JOIN", JoinKeyword);
			KeywordMap.Add("NULL", NullKeyword);
			KeywordMap.Add("OR", OrKeyword);
			KeywordMap.Add("ON", OnKeyword);
			KeywordMap.Add("AND", AndKeyword);
			KeywordMap.Add("INTO", IntoKeyword);
			KeywordMap.Add("HAVING", HavingKeyword);
			KeywordMap.Add("USING", UsingKeyword);
		}
	}

	internal class ErrorCodes
	{
		public const int ErrorCode1 = 10001;
		public const int ErrorCode2 = 10002;
		public const int ErrorCode3 = 10003;
		public const int ErrorCode4 = 10004;
		public const int ErrorCode5 = 10005;
		public const int ErrorCode6 = 10006;
		public const int ErrorCode7 = 10007;
		public const int ErrorCode8 = 10008;
		public const int ErrorCode9 = 10009;

		/// <summary>
		/// Shared by all callers and empty at start; nothing shown here adds to them.
		/// </summary>
		public static Hashtable MessageCache = new Hashtable();
		public static Hashtable ErrorTextCache = new Hashtable();
	}

	/// <summary>
	/// Each member is a distinct power of two so values combine with |, e.g. Option1 | Option3 is
	/// 5, and are tested with &amp;.
	/// </summary>
	[Flags]
	internal enum ValueOptions
	{
		Option1 = 1,
		Option2 = 2,
		Option3 = 4,
		Option4 = 8,
		Option5 = 16,
		Option6 = 32,
		Option7 = 64,
		Option8 = 128,
		Option9 = 256,
		Option10 = 512,
		Option11 = 1024,
		Option12 = 2048,
		Option13 = 4096,
		Option14 = 8192,
		Option15 = 16384
	}
}
