// Stand-in for the IDE's help and web-site automation interfaces.
namespace Microsoft.VisualStudio.Help.Interop
{
	/// <summary>
	/// The IDE's help object.
	/// </summary>
	public interface IHelp
	{
		void DisplayTopicFromURL(string pszURL);
	}
}

namespace VsWebSite
{
	/// <summary>
	/// The automation object of a web site project.
	/// </summary>
	public interface VSWebSite
	{
		EnvDTE.Project Project { get; }
	}
}
