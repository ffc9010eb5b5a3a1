// Part of the AddinExpress.MSO stand-in: hands the host's objects to the add-in the way COM does,
// late bound. The add-in's interop types are embedded local types that no other assembly can name
// or implement, so a host object reaches it as a proxy that answers casts by the interface's name
// and forwards each call to the host object's member of the same name.
namespace AddinExpress.MSO
{
  using System;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.Remoting;
  using System.Runtime.Remoting.Messaging;
  using System.Runtime.Remoting.Proxies;

  internal class HostObject : RealProxy, IRemotingTypeInfo
  {
    private readonly object target;

    private HostObject(object target) : base(typeof(MarshalByRefObject))
    {
      this.target = target;
    }

    public static object Wrap(object o)
    {
      if (o == null || o is string || o.GetType().IsValueType || RemotingServices.IsTransparentProxy(o))
        return o;
      return new HostObject(o).GetTransparentProxy();
    }

    public static object Unwrap(object o)
    {
      HostObject proxy = RemotingServices.IsTransparentProxy(o) ? RemotingServices.GetRealProxy(o) as HostObject : null;
      if (proxy != null)
        return proxy.target;
      return o is Enum ? Convert.ToInt32(o) : o;
    }

    public static void Hook(object source, string name, Delegate handler, bool add)
    {
      EventInfo e = source.GetType().GetEvent(name);
      if (add)
        e.AddEventHandler(source, handler);
      else
        e.RemoveEventHandler(source, handler);
    }

    // An interface such as _Application or AppointmentItem matches the host class of that name.
    public bool CanCastTo(Type fromType, object o)
    {
      return fromType.Name.TrimStart('_') == target.GetType().Name;
    }

    public string TypeName
    {
      get { return target.GetType().FullName; }
      set { }
    }

    // Omitted optional arguments arrive as Missing and are left out; an enum result comes back
    // as its int value and is turned into the declared type.
    public override IMessage Invoke(IMessage msg)
    {
      IMethodCallMessage call = (IMethodCallMessage)msg;
      MethodInfo method = (MethodInfo)call.MethodBase;
      object[] args = call.Args.Where(a => !(a is Missing)).Select(Unwrap).ToArray();
      try
      {
        object result = target.GetType().GetMethod(method.Name).Invoke(target, args);
        if (result != null && method.ReturnType.IsEnum)
          result = Enum.ToObject(method.ReturnType, result);
        return new ReturnMessage(Wrap(result), call.Args, call.ArgCount, call.LogicalCallContext, call);
      }
      catch (TargetInvocationException e)
      {
        return new ReturnMessage(e.InnerException, call);
      }
    }
  }
}
