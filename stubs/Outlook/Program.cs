// Stand-in for Outlook, with Word as its editor: a console program that does the host's part for a
// COM add-in and no more. Its mail profile is a folder: one folder a mailbox, whose Calendar folder
// holds one file an item (file name = subject, text = body).
//   Outlook register|unregister <add-in.dll>
//   Outlook <add-in.dll> <profile> [subject | appointment:subject ...]
namespace OutlookStandIn
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Text.RegularExpressions;
  using AddinExpress.MSO;
  using Microsoft.Win32;

  public static class Program
  {
    [STAThread]
    public static void Main(string[] args)
    {
      bool registration = args[0] == "register" || args[0] == "unregister";
      Type[] types = Assembly.LoadFrom(args[registration ? 1 : 0]).GetExportedTypes();
      if (registration)
      {
        // The registration tool's part: the class's [ComRegisterFunction] or [ComUnregisterFunction].
        Type attribute = args[0] == "register" ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
        foreach (Type t in types)
          foreach (MethodInfo m in t.GetMethods().Where(m => m.IsDefined(attribute)))
            m.Invoke(null, new object[] { t });
        return;
      }
      Application app = new Application(args[1]);
      // Outlook loads an add-in whose ProgId is registered with LoadBehavior 3.
      Type addin = types.FirstOrDefault(t => 3.Equals(Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Office\Outlook\Addins\" + Marshal.GenerateProgIdForType(t), "LoadBehavior", null)));
      ADXAddinModule module = addin == null ? null : (ADXAddinModule)Activator.CreateInstance(addin);
      if (module != null)
      {
        Console.WriteLine("Loaded " + Marshal.GenerateProgIdForType(addin));
        module.OnConnection(app);
        module.OnStartupComplete();
      }
      foreach (string subject in args.Skip(2))
      {
        // A new meeting request, or a new plain appointment, as a user creates it.
        bool plain = subject.StartsWith("appointment:");
        AppointmentItem item = new AppointmentItem { Subject = plain ? subject.Substring(12) : subject, MeetingStatus = plain ? 0 : 1 };
        app.Load(item);
        item.Display();
        Console.WriteLine("Subject: " + item.Subject);
        Console.WriteLine("Body: " + item.Body);
      }
      if (module != null)
      {
        module.OnDisconnection();
        module.Dispose();
      }
    }
  }

  public class Application
  {
    private readonly string profile;

    public Application(string profile)
    {
      this.profile = profile;
    }

    public event Action<object> ItemLoad;

    public void Load(AppointmentItem item)
    {
      ItemLoad?.Invoke(item);
    }

    public NameSpace GetNamespace(string type)
    {
      return new NameSpace { Profile = profile };
    }
  }

  public class NameSpace
  {
    public string Profile { get; set; }

    public Recipient CreateRecipient(string name)
    {
      return new Recipient { Mailbox = Path.Combine(Profile, name) };
    }

    public MAPIFolder GetSharedDefaultFolder(Recipient recipient, int folderType)
    {
      string calendar = Path.Combine(recipient.Mailbox, "Calendar");
      if (!Directory.Exists(calendar))
        throw new COMException("The operation failed. An object could not be found.");
      return new MAPIFolder { Path = calendar };
    }
  }

  public class Recipient
  {
    public string Mailbox { get; set; }
    public bool Resolved { get; private set; }

    public bool Resolve()
    {
      return Resolved = Directory.Exists(Mailbox);
    }
  }

  public class MAPIFolder
  {
    public string Path { get; set; }

    public Items Items
    {
      get { return new Items { Path = Path }; }
    }
  }

  public class Items
  {
    public string Path { get; set; }

    // Evaluates a filter of the form [Subject] = 'text'; the first match, or null.
    public object Find(string filter)
    {
      Match m = Regex.Match(filter, @"^\[Subject\] = '(.*)'$");
      if (!m.Success)
        throw new COMException("Cannot parse condition. Error at \"" + filter + "\".");
      return Directory.GetFiles(Path).Where(f => System.IO.Path.GetFileName(f) == m.Groups[1].Value)
        .Select(f => new AppointmentItem { EntryID = f, Subject = System.IO.Path.GetFileName(f), Body = File.ReadAllText(f), MeetingStatus = 1 })
        .FirstOrDefault();
    }
  }

  public class AppointmentItem
  {
    public string EntryID { get; set; }
    public int MeetingStatus { get; set; }
    public string Subject { get; set; }
    public string Body { get; set; }

    public Inspector GetInspector
    {
      get { return new Inspector { Item = this }; }
    }

    public event Action Open;

    public void Display()
    {
      Open?.Invoke();
    }
  }

  public class Inspector
  {
    public AppointmentItem Item { get; set; }

    public object WordEditor
    {
      get { return new Document { Item = Item }; }
    }
  }

  // Word's document over an item's body, and a range that covers all of it.
  public class Document
  {
    public AppointmentItem Item { get; set; }

    public Range Range()
    {
      return new Range { Item = Item };
    }
  }

  public class Range
  {
    public AppointmentItem Item { get; set; }

    public Range FormattedText
    {
      get { return new Range { Item = Item }; }
    }

    public void Copy()
    {
      System.Windows.Forms.Clipboard.SetText(Item.Body);
    }

    public void Paste()
    {
      Item.Body = System.Windows.Forms.Clipboard.GetText();
    }
  }
}
