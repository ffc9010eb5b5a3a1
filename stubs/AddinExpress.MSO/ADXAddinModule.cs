// Stand-in for the AddinExpress.MSO framework, which no registry serves: only the members that this
// add-in calls, written from those callers. The host drives a module as Office drives a COM add-in
// (OnConnection, OnStartupComplete, OnDisconnection), and its objects reach the add-in late bound.
namespace AddinExpress.MSO
{
  using System;
  using System.ComponentModel;
  using System.Linq;
  using System.Runtime.InteropServices;
  using Microsoft.Win32;

  public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

  [Flags]
  public enum ADXOfficeHostApp
  {
    ohaOutlook = 1
  }

  public class ADXAddinModule : Component
  {
    private static ADXAddinModule currentInstance;
    private object hostApplication;

    public ADXAddinModule()
    {
      currentInstance = this;
    }

    public static ADXAddinModule CurrentInstance
    {
      get { return currentInstance; }
    }

    public object HostApplication
    {
      get { return HostObject.Wrap(hostApplication); }
    }

    public string AddinName { get; set; }
    public string Description { get; set; }
    public ADXOfficeHostApp SupportedApps { get; set; }

    public event ADXEvents_EventHandler AddinInitialize;
    public event ADXEvents_EventHandler AddinStartupComplete;
    public event ADXEvents_EventHandler AddinFinalize;

    public virtual IContainer GetContainer()
    {
      return null;
    }

    public virtual void UninstallControls()
    {
    }

    public void OnConnection(object application)
    {
      hostApplication = application;
      foreach (ADXOutlookAppEvents appEvents in AppEvents())
        appEvents.Connect(application);
      AddinInitialize?.Invoke(this, EventArgs.Empty);
    }

    public void OnStartupComplete()
    {
      AddinStartupComplete?.Invoke(this, EventArgs.Empty);
    }

    public void OnDisconnection()
    {
      AddinFinalize?.Invoke(this, EventArgs.Empty);
      foreach (ADXOutlookAppEvents appEvents in AppEvents())
        appEvents.Disconnect();
      UninstallControls();
      hostApplication = null;
    }

    private ADXOutlookAppEvents[] AppEvents()
    {
      IContainer container = GetContainer();
      return container == null ? new ADXOutlookAppEvents[0] : container.Components.OfType<ADXOutlookAppEvents>().ToArray();
    }

    // Writes (or deletes) HKCU\Software\Microsoft\Office\<host>\Addins\<ProgId> for each host that
    // the module's SupportedApps names; LoadBehavior 3 makes the host load it at startup.
    public static void ADXRegister(Type t)
    {
      Register(t, true);
    }

    public static void ADXUnregister(Type t)
    {
      Register(t, false);
    }

    private static void Register(Type t, bool register)
    {
      using (ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(t))
      {
        foreach (ADXOfficeHostApp app in Enum.GetValues(typeof(ADXOfficeHostApp)))
        {
          if ((module.SupportedApps & app) == 0)
            continue;
          string key = @"Software\Microsoft\Office\" + app.ToString().Substring(3) + @"\Addins\" + Marshal.GenerateProgIdForType(t);
          if (!register)
          {
            Registry.CurrentUser.DeleteSubKeyTree(key, false);
            continue;
          }
          using (RegistryKey addin = Registry.CurrentUser.CreateSubKey(key))
          {
            addin.SetValue("FriendlyName", module.AddinName);
            addin.SetValue("Description", module.Description);
            addin.SetValue("LoadBehavior", 3);
          }
        }
      }
    }
  }
}
