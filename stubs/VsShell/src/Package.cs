// Stand-in for the IDE shell's package framework: a package sited on the IDE's services, its menu
// command service, options pages and the registration attributes the IDE reads at setup.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Microsoft.VisualStudio.Shell
{
	/// <summary>
	/// A package: the IDE sites it on its service provider, then it initializes. Its own services
	/// (the menu command service among them) come first, then the IDE's.
	/// </summary>
	public abstract class Package : IServiceProvider, IServiceContainer, IDisposable
	{
		private ServiceContainer services;

		public void SetSite(IServiceProvider site)
		{
			services = new ServiceContainer(site);
			Initialize();
		}

		protected virtual void Initialize()
		{
			services.AddService(typeof(IMenuCommandService), new OleMenuCommandService(this));
		}

		protected object GetService(Type serviceType)
		{
			return services.GetService(serviceType);
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			return GetService(serviceType);
		}

		void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
		{
			services.AddService(serviceType, callback, promote);
		}

		void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback)
		{
			services.AddService(serviceType, callback);
		}

		void IServiceContainer.AddService(Type serviceType, object serviceInstance, bool promote)
		{
			services.AddService(serviceType, serviceInstance, promote);
		}

		void IServiceContainer.AddService(Type serviceType, object serviceInstance)
		{
			services.AddService(serviceType, serviceInstance);
		}

		void IServiceContainer.RemoveService(Type serviceType, bool promote)
		{
			services.RemoveService(serviceType, promote);
		}

		void IServiceContainer.RemoveService(Type serviceType)
		{
			services.RemoveService(serviceType);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
		}
	}

	public class OleMenuCommandService : MenuCommandService
	{
		public OleMenuCommandService(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
		}
	}

	/// <summary>
	/// An options page of the IDE's options dialog: the dialog shows the page's window and, when
	/// the page is left, asks it first; a cancelled leave keeps the page open.
	/// </summary>
	public class DialogPage : Component
	{
		protected virtual IWin32Window Window
		{
			get { return null; }
		}

		protected virtual void OnDeactivate(CancelEventArgs e)
		{
		}

		/// <summary>
		/// The options dialog's side: the window it shows for the page.
		/// </summary>
		public IWin32Window GetWindow()
		{
			return Window;
		}

		/// <summary>
		/// The options dialog's side: leaving the page; false when the page stays open.
		/// </summary>
		public bool Deactivate()
		{
			CancelEventArgs e = new CancelEventArgs();
			OnDeactivate(e);
			return !e.Cancel;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PackageRegistrationAttribute : Attribute
	{
		public bool UseManagedResourcesOnly { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class DefaultRegistryRootAttribute : Attribute
	{
		public DefaultRegistryRootAttribute(string root)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class ProvideServiceAttribute : Attribute
	{
		public ProvideServiceAttribute(Type serviceType)
		{
		}

		public string ServiceName { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ProvideMenuResourceAttribute : Attribute
	{
		public ProvideMenuResourceAttribute(int resourceId, int version)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ProvideLoadKeyAttribute : Attribute
	{
		public ProvideLoadKeyAttribute(string minimumEdition, string productVersion, string productName, string companyName, int resourceId)
		{
		}
	}
}
