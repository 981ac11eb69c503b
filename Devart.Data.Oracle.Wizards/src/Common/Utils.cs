using System;
using System.CodeDom.Compiler;
using System.Globalization;

namespace Devart.Common
{
	internal static class Utils
	{
		/// <summary>
		/// Set once the design-time tools run inside the IDE.
		/// </summary>
		public static bool DesignMode { get; set; }

		/// <summary>
		/// Keeps the first parts of a version: ("9.6.540", 2) gives "9.6".
		/// </summary>
		public static string TruncateVersion(string version, int parts)
		{
			string[] numbers = version.Split('.');
			return string.Join(".", numbers, 0, Math.Min(parts, numbers.Length));
		}

		/// <summary>
		/// The integer a string holds, or 0 when it holds none.
		/// </summary>
		public static int ParseIntWith0(string value)
		{
			int result;
			return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
		}

		public static bool IsEmpty(string value)
		{
			return value == null || value.Length == 0;
		}

		/// <summary>
		/// The CodeDom provider registered for Pascal on this machine, or typeof(object) when there
		/// is none.
		/// </summary>
		public static Type GetPascalCodeDomProviderType()
		{
			return CodeDomProvider.IsDefinedLanguage("Pascal") ? CodeDomProvider.GetCompilerInfo("Pascal").CodeDomProviderType : typeof(object);
		}
	}
}
