using System;
using System.CodeDom.Compiler;

namespace Devart.Common
{
	internal static class Utils
	{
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
