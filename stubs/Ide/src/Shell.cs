// Stand-in for the IDE's web-site automation interface.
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
