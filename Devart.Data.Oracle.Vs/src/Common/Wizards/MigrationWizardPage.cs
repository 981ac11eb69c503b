/*
 * Rewrites source files that use a given data provider so that they use the target provider.
 * Derived classes fill TypeNames and MemberNames and supply the target namespace. ConvertFile
 * reads a file in its detected encoding and runs one regex pass for each flag set in
 * ProviderFlags. Each match goes through OnMatch, which swaps namespace, type and member names and
 * leaves string literals alone. The file is written back only if the text changed.
 */
namespace Devart.Common.Wizards
{
	using System;
	using System.Collections;
	using System.Text;
	using System.Data.Odbc;
	using System.Data.OleDb;
	using System.Data.SqlClient;
	using System.Globalization;
	using System.IO;
	using System.Text.RegularExpressions;

	// Change Access Data Provider From:
	// 
	// Microsoft.Data.ODBC
	// System.Data.ODBC
	// System.Data.OleDb
	// System.Data.OracleClient
	// Oracle.DataAccess
	// Oracle.ManagedDataAccess
	// System.Data.SqlClient
	// IBM.Data.DB2
	//
	// to the target provider
	internal abstract class MigrationWizardPage
	{
		/// <summary>
		/// Maps each matched type name to its replacement. ReplaceTypeName returns a name that has
		/// no key unchanged.
		/// </summary>
		protected SortedList TypeNames = new SortedList();
		/// <summary>
		/// Keyed by the member name alone, so a member name is mapped the same way whatever type it
		/// follows.
		/// </summary>
		protected SortedList MemberNames = new SortedList();
		/// <summary>
		/// This may combine several providers, and each set flag adds one regex pass in
		/// ConvertFile.
		/// </summary>
		protected WizardProviderKinds ProviderFlags;

		protected MigrationWizardPage(WizardProviderKinds providerFlags)
		{
			this.ProviderFlags = providerFlags;
			// These are called from the base constructor before any derived constructor body runs,
			// so overrides can't rely on state that the derived constructor sets.
			InitializeTypeNames();
			InitializeMemberNames();
		}

		/// <summary>
		/// Used both for using/Imports directives and for fully qualified names.
		/// </summary>
		protected abstract string GetNamespaceReplacement();
		
		protected abstract void InitializeTypeNames();
		protected abstract void InitializeMemberNames();

		/// <summary>
		/// Returns true only when the file was rewritten.
		/// </summary>
		public bool ConvertFile(string fileName)
		{
			Encoding encoding;
			string sourceCode = ReadFile(fileName, out encoding);

			string stringBeforeReplacing = sourceCode;

			// The passes run in this fixed order, and each one works on the output of the previous
			// pass.
			if ((ProviderFlags & WizardProviderKinds.Odbc) != 0)
			{
				Regex regOdbcNET1x = new Regex(odbcNET1xPattern);
				sourceCode = regOdbcNET1x.Replace(sourceCode, new MatchEvaluator(OnMatch));
			}
			if ((ProviderFlags & WizardProviderKinds.OleDb) != 0)
			{
				Regex regOleDbNET1x = new Regex(oleDbNET1xPattern);
				sourceCode = regOleDbNET1x.Replace(sourceCode, new MatchEvaluator(OnMatch));
			}
			if ((ProviderFlags & WizardProviderKinds.MicrosoftOracleClient) != 0)
			{
				Regex regOracleClientNET1x = new Regex(oracleClientNET1xPattern);
				sourceCode = regOracleClientNET1x.Replace(sourceCode, new MatchEvaluator(OnMatch));
			}
			if ((ProviderFlags & WizardProviderKinds.OracleOdpNet) != 0)
			{
				Regex regOracleDataAccessNET = new Regex(OracleDataAccessNETPattern);
				sourceCode = regOracleDataAccessNET.Replace(sourceCode, new MatchEvaluator(OnMatch));
			}
			if ((ProviderFlags & WizardProviderKinds.OracleManagedOdpNet) != 0)
			{
				Regex regOracleManagedDataAccessNET = new Regex(OracleManagedDataAccessNETPattern);
				sourceCode = regOracleManagedDataAccessNET.Replace(sourceCode, new MatchEvaluator(OnMatch));
			}
			if ((ProviderFlags & WizardProviderKinds.SqlClient) != 0)
			{
				Regex regSqlClientNET1x = new Regex(sqlClientNET1xPattern);
				sourceCode = regSqlClientNET1x.Replace(sourceCode, new MatchEvaluator(OnMatch));
			}
			if ((ProviderFlags & WizardProviderKinds.DB2) != 0)
			{
				Regex regDB2NET1x = new Regex(DB2NET1xPattern);
				sourceCode = regDB2NET1x.Replace(sourceCode, new MatchEvaluator(OnMatch));
			}

			// When no pass changed anything, the file is left untouched on disk.
			bool isModified = (string.Compare(stringBeforeReplacing, sourceCode) != 0);

			if (isModified)
				WriteFile(fileName, sourceCode, encoding);

			return isModified;
		}

		/// <summary>
		/// The initial StringBuilder capacity and the size of each read chunk.
		/// </summary>
		const int StreamBufSize = 4096;

		private string ReadFile(string fileName, out Encoding encoding)
		{
			// The encoding is detected from a byte order mark, so CurrentEncoding is read only
			// after the loop has consumed the stream; a file without one is read in the ANSI code
			// page. The same encoding is used to write the file back.
			StreamReader sr = new StreamReader(File.OpenRead(fileName), Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage), true);
			sr.BaseStream.Seek(0, SeekOrigin.Begin);
			StringBuilder builder = new StringBuilder(StreamBufSize);
			int iRead;
			char[] buf = new char[StreamBufSize];
			do
			{
				iRead = sr.Read(buf, 0, buf.Length);
				builder.Append(buf, 0, iRead);
			}
			while (iRead != 0);
			encoding = sr.CurrentEncoding;
			sr.DiscardBufferedData();
			sr.Close();
			return builder.ToString();
		}
		
		private void WriteFile(string fileName, string content, Encoding encoding)
		{
			// Writing with the detected encoding keeps a BOM-marked file in its Unicode form,
			// while other files are saved in the ANSI code page again.
			File.WriteAllText(fileName, content, encoding);
		}

		#region Data Schema
		/// <summary>
		/// The string alternative comes first, so a double-quoted run on one line is matched whole
		/// and returned unchanged. Names must sit between two non-word characters; OnMatch copies
		/// the leading one back as prefix, and the trailing one is only looked at, so it can lead
		/// the next name.
		/// </summary>
		private const string odbcNET1xPattern = @"(?<string>""[^\n""]*"")|" +
			@"(\s(?<using>Microsoft.Data.Odbc)[\s;])|" +
			@"(\W((?<namespace>(Microsoft.Data.Odbc)|(System.Data.Odbc))\s*\.\s*){0,1}" +
			@"(?<typename>Odbc[a-zA-Z]+)(\s*\.\s*\[?(?<member>[A-Z][a-zA-Z0-9]+)\]?){0,1}(?=\W))";

		private const string oleDbNET1xPattern = @"(?<string>""[^\n""]*"")|" +
			@"(\s(?<using>System.Data.OleDb)[\s;])|" +
			@"(\W((?<namespace>System.Data.OleDb)\s*\.\s*){0,1}" +
			@"(?<typename>OleDb[a-zA-Z]+)(\s*\.\s*\[?(?<member>[A-Z][a-zA-Z0-9]+)\]?){0,1}(?=\W))";

		private const string oracleClientNET1xPattern = @"(?<string>""[^\n""]*"")|" +
			@"(\s(?<using>System.Data.OracleClient)[\s;])|" +
			@"(\W((?<namespace>System.Data.OracleClient)\s*\.\s*){0,1}" +
			@"(?<typename>Oracle[a-zA-Z]+)(\s*\.\s*\[?(?<member>[A-Z]\w+)\]?){0,1}(?=\W))";

		/// <summary>
		/// Unlike the other patterns, the using alternative includes the using/Imports keyword and
		/// also matches the Types namespace, so OnMatch can drop the whole directive.
		/// </summary>
		private const string OracleDataAccessNETPattern = @"(?<string>""[^\n""]*"")|" +
			@"((using|[Ii]mports)\s+(?<using>(Oracle.DataAccess.Client)|(Oracle.DataAccess.Types))[\s;])|" +
			@"(\W((?<namespace>Oracle.DataAccess.Client)\s*\.\s*){0,1}" +
			@"(?<typename>Oracle[a-zA-Z]+)(\s*\.\s*\[?(?<member>[A-Z]\w+)\]?){0,1}(?=\W))";
  	/// <summary>
  	/// This matches the same shapes as the unmanaged ODP.NET pattern, for the managed namespaces.
  	/// </summary>
  	const string OracleManagedDataAccessNETPattern = @"(?<string>""[^\n""]*"")|" +
			@"((using|[Ii]mports)\s+(?<using>(Oracle.ManagedDataAccess.Client)|(Oracle.ManagedDataAccess.Types))[\s;])|" +
			@"(\W((?<namespace>Oracle.ManagedDataAccess.Client)\s*\.\s*){0,1}" +
			@"(?<typename>Oracle[a-zA-Z]+)(\s*\.\s*\[?(?<member>[A-Z]\w+)\]?){0,1}(?=\W))";

  	/// <summary>
  	/// For example, " System.Data.SqlClient.SqlCommand.CommandText(" is matched with the namespace,
  	/// the typename SqlCommand and the member CommandText; the "(" is only looked ahead at.
  	/// </summary>
  	private const string sqlClientNET1xPattern = @"(?<string>""[^\n""]*"")|" +
			@"(\s(?<using>System.Data.SqlClient)[\s;])|" +
			@"(\W((?<namespace>System.Data.SqlClient)\s*\.\s*){0,1}" +
			@"(?<typename>Sql[a-zA-Z]+)(\s*\.\s*\[?(?<member>[A-Z][a-zA-Z0-9]+)\]?){0,1}(?=\W))";

		private const string DB2NET1xPattern = @"(?<string>""[^\n""]*"")|" +
			@"(\s(?<using>IBM.Data.DB2)[\s;])|" +
			@"(\W((?<namespace>IBM.Data.DB2)\s*\.\s*){0,1}" +
			@"(?<typename>DB2[a-zA-Z]+)(\s*\.\s*\[?(?<member>[A-Z][a-zA-Z0-9]+)\]?){0,1}(?=\W))";

		#endregion

		/// <summary>
		/// Rebuilds the matched text piece by piece. Captured names are replaced, and the text
		/// between captures (dots, spaces, a bracket, the leading non-word character) is copied as
		/// is.
		/// </summary>
		private string OnMatch(Match m)
		{
			StringBuilder str = new StringBuilder(256);

			// Returning a quoted literal unchanged keeps provider names that appear inside strings
			// from being rewritten.
			if (m.Groups["string"].Success)
				return m.Value;

			if (m.Groups["using"].Success)
			{
				Capture mtCapture = m.Groups["using"].Captures[0];
				// This applies only when exactly that single flag is set. With other flags also
				// set, the Types directive falls through and gets the namespace replacement.
				if (((ProviderFlags == WizardProviderKinds.OracleOdpNet) && (mtCapture.Value == "Oracle.DataAccess.Types")) ||
					((ProviderFlags == WizardProviderKinds.OracleManagedOdpNet) && (mtCapture.Value == "Oracle.ManagedDataAccess.Types")))
					return ""; // remove
				// Capture.Index is absolute in the file, so offsets are made relative to the
				// match. For example, " System.Data.OleDb;" matched at 100 with the capture at 101
				// gives iStart 1, prefix " " and suffix ";".
				int iStart = mtCapture.Index - m.Index;
				str.Append(m.Value.Substring(0, iStart));
				str.Append(GetNamespaceReplacement());
				iStart += mtCapture.Length;
				str.Append(m.Value.Substring(iStart, m.Length - iStart)); // append suffix
			}
			else if (m.Groups["namespace"].Success)
			{
				Capture mcCapture = m.Groups["namespace"].Captures[0];

				int iStart = mcCapture.Index - m.Index;
				str.Append(m.Value.Substring(0, iStart));
				str.Append(GetNamespaceReplacement());
				iStart += mcCapture.Length;

				mcCapture = m.Groups["typename"].Captures[0];
				// Copies the dot and any whitespace that sit between the namespace and the type
				// name.
				str.Append(m.Value.Substring(iStart, mcCapture.Index - m.Index - iStart));
				str.Append(ReplaceTypeName(mcCapture.Value));
				iStart = mcCapture.Index - m.Index + mcCapture.Length;

				if (m.Groups["member"].Success)
				{
					mcCapture = m.Groups["member"].Captures[0];
					str.Append(m.Value.Substring(iStart, mcCapture.Index - m.Index - iStart));
					str.Append(ReplaceMemberName(mcCapture.Value));
					iStart = mcCapture.Index - m.Index + mcCapture.Length;
				}

				// Adds any closing bracket.
				str.Append(m.Value.Substring(iStart, m.Length - iStart)); // append suffix
			}
			else if (m.Groups["typename"].Success)
			{
				Capture mcCapture = m.Groups["typename"].Captures[0];

				int iStart = mcCapture.Index - m.Index;
				str.Append(m.Value.Substring(0, iStart));
				str.Append(ReplaceTypeName(mcCapture.Value));
				iStart += mcCapture.Length;

				if (m.Groups["member"].Success)
				{
					mcCapture = m.Groups["member"].Captures[0];
					str.Append(m.Value.Substring(iStart, mcCapture.Index - m.Index - iStart));
					str.Append(ReplaceMemberName(mcCapture.Value));
					iStart = mcCapture.Index - m.Index + mcCapture.Length;
				}

				// The lookahead character is not part of the match, so this suffix is empty or a
				// closing "]".
				str.Append(m.Value.Substring(iStart, m.Length - iStart)); // append suffix
			}
			return str.ToString();
		}

		/// <summary>
		/// Looks the name up with IndexOfKey. A name that is not in the map is returned as is, so
		/// unknown types keep their source names.
		/// </summary>
		private string ReplaceTypeName(string name)
		{
			int iIndex = TypeNames.IndexOfKey(name);
			if (iIndex >= 0)
				return (string)TypeNames.GetByIndex(iIndex);
			return name;
		}

		/// <summary>
		/// Works like ReplaceTypeName but uses MemberNames.
		/// </summary>
		private string ReplaceMemberName(string name)
		{
			int iIndex = MemberNames.IndexOfKey(name);
			if (iIndex >= 0)
				return (string)MemberNames.GetByIndex(iIndex);
			return name;
		}
	}
}
