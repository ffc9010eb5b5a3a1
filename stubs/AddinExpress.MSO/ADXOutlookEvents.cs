// Stand-in for the AddinExpress.MSO framework's Outlook event classes: each subscribes to the
// host object's event of the same name and hands the host's objects on late bound.
namespace AddinExpress.MSO
{
  using System;
  using System.ComponentModel;

  public delegate void ADXOlItemLoad_EventHandler(object item);

  public class ADXOutlookAppEvents : Component
  {
    private object application;
    private Action<object> itemLoad;

    public ADXOutlookAppEvents(IContainer container)
    {
      container.Add(this);
    }

    // The item that Outlook has just loaded.
    public event ADXOlItemLoad_EventHandler ItemLoad;

    internal void Connect(object application)
    {
      this.application = application;
      itemLoad = item => ItemLoad?.Invoke(HostObject.Wrap(item));
      HostObject.Hook(application, "ItemLoad", itemLoad, true);
    }

    internal void Disconnect()
    {
      HostObject.Hook(application, "ItemLoad", itemLoad, false);
      application = null;
    }
  }

  public abstract class ADXOutlookItemEvents
  {
    private object item;
    private Action open;

    protected ADXOutlookItemEvents(ADXAddinModule module)
    {
      Module = module;
      open = ProcessOpen;
    }

    public ADXAddinModule Module { get; private set; }

    public object ItemObj
    {
      get { return HostObject.Wrap(item); }
    }

    public bool IsConnected
    {
      get { return item != null; }
    }

    // eventsOnly is taken as the add-in passes it; the stand-in only connects events either way.
    public void ConnectTo(object item, bool eventsOnly)
    {
      this.item = HostObject.Unwrap(item);
      HostObject.Hook(this.item, "Open", open, true);
    }

    public void RemoveConnection()
    {
      HostObject.Hook(item, "Open", open, false);
      item = null;
    }

    public abstract void ProcessOpen();
  }
}
