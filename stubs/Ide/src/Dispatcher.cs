// Stand-in for the IDE's automation objects: a transparent proxy that presents a plain model
// object through an IDE interface, answering each member the interface declares with the model's
// public member of the same name. Members the model lacks fail with NotImplementedException.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Ide
{
	/// <summary>
	/// Names the interfaces (by simple name) that a model object may also be cast to.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class StandsForAttribute : Attribute
	{
		public StandsForAttribute(params string[] interfaceNames)
		{
			InterfaceNames = interfaceNames;
		}

		public string[] InterfaceNames { get; private set; }
	}

	public class Dispatcher : RealProxy, IRemotingTypeInfo
	{
		private readonly object target;

		private Dispatcher(Type type, object target)
			: base(type)
		{
			this.target = target;
		}

		public string TypeName { get; set; }

		public static T For<T>(object target)
		{
			return (T)For(typeof(T), target);
		}

		public static object For(Type type, object target)
		{
			return target == null ? null : new Dispatcher(type, target).GetTransparentProxy();
		}

		/// <summary>
		/// The model object behind a proxy, or the object itself.
		/// </summary>
		public static object ModelOf(object proxy)
		{
			Dispatcher dispatcher = proxy != null && RemotingServices.IsTransparentProxy(proxy) ? RemotingServices.GetRealProxy(proxy) as Dispatcher : null;
			return dispatcher == null ? proxy : dispatcher.target;
		}

		public bool CanCastTo(Type fromType, object o)
		{
			if (fromType.IsAssignableFrom(GetProxiedType()) || fromType.IsInstanceOfType(target))
				return true;
			return target.GetType().GetCustomAttributes(typeof(StandsForAttribute), true).Cast<StandsForAttribute>()
				.Any(attribute => attribute.InterfaceNames.Contains(fromType.Name));
		}

		public override IMessage Invoke(IMessage message)
		{
			IMethodCallMessage call = (IMethodCallMessage)message;
			MethodInfo method = (MethodInfo)call.MethodBase;
			object[] args = call.Args;
			MethodInfo implementation = target.GetType().GetMethods().FirstOrDefault(candidate => candidate.Name == method.Name && candidate.GetParameters().Length == args.Length);
			if (implementation == null)
				return new ReturnMessage(new NotImplementedException(method.DeclaringType.Name + "." + method.Name + " is not part of the IDE stand-in."), call);
			object result;
			try
			{
				result = implementation.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				return new ReturnMessage(e.InnerException, call);
			}
			if (result != null && method.ReturnType.IsInterface && !method.ReturnType.IsInstanceOfType(result))
				result = For(method.ReturnType, result);
			return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
		}
	}
}
