namespace Devart.Common.Design
{
	/// <summary>
	/// How generated names are cased; Capitalized starts each word (after an underscore) upper-case.
	/// </summary>
	internal enum NameCase
	{
		Capitalized,
		Lowercase,
		Uppercase,
		Unchanged
	}

	internal enum DotNetLanguage
	{
		CSharp,
		VBNet,
		Pascal,
		Other
	}
}
