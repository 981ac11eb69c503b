namespace VsInterfaces
{
	/// <summary>
	/// The automation object of a web site project.
	/// </summary>
	internal interface IWebSiteProject
	{
		IWebSiteItems ProjectItems { get; }
	}

	internal interface IWebSiteItems
	{
		int Count { get; }

		IWebSiteItem Item(int index);

		EnvDTE.ProjectItem AddFolder(string name);
	}

	internal interface IWebSiteItem
	{
		EnvDTE.ProjectItem ProjectItem { get; }
	}
}
