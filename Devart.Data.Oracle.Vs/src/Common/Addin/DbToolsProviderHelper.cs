using System;

namespace Devart.Common.Addin
{
  /// <summary>
  /// What the add-in offers about the database tools that go with the provider: where to get
  /// them, how to tell they are installed, and the offer dialog's texts.
  /// </summary>
  internal abstract class DbToolsProviderHelper
  {
    /// <summary>
    /// Whether the tools exist for the running IDE.
    /// </summary>
    public abstract bool EnableInCurrentVs { get; }

    /// <summary>
    /// The machine registry key that the tools' setup writes.
    /// </summary>
    public abstract string DbToolsCondition { get; }

    public abstract string DownloadDbToolsUrl { get; }

    public abstract string DbToolsDescription { get; }

    public abstract string ProviderFullDescription { get; }

    /// <summary>
    /// The user registry value that stops the offer.
    /// </summary>
    public abstract string DbToolsDontShowKey { get; }

    public abstract string DbToolsHelpUrl { get; }

    public abstract bool ProviderHasDeveloperEdition { get; }
  }

  /// <summary>
  /// A service provider reached through the IDE's automation object.
  /// </summary>
  internal interface IComServiceProvider
  {
    object QueryService(ref Guid guidService, ref Guid riid);
  }
}
