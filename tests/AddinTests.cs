namespace CustomMeetingRequest.Tests
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Windows.Forms;
  using Application = OutlookStandIn.Application;
  using AddinExpress.MSO;
  using Microsoft.Win32;
  using OutlookStandIn;
  using Xunit;

  // Each test starts the add-in in the stand-in Outlook, as its README does.
  public class AddinTests
  {
    /// <summary>
    /// Expected subject prefix: "Review" becomes Tag + " Review", an empty subject becomes Tag with
    /// no trailing space, and a subject that already starts with Tag is left as it is.
    /// </summary>
    const string Tag = "CustomMeetingRequest (DEMO)";
    const string Key = @"Software\Microsoft\Office\Outlook\Addins\CustomMeetingRequest.AddinModule";
    static readonly string Addin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CustomMeetingRequest.dll");
    /// <summary>
    /// xUnit creates a new instance for each test, so this list starts empty every time.
    /// </summary>
    readonly List<string> boxes = new List<string>();

    public AddinTests()
    {
      // Runs before every test, so a test that unregisters does not affect the next one.
      Program.Main(new[] { "register", Addin });
    }

    // A profile holding mailbox/folder/item, with the item's body "Template body" unless given.
    static string Profile(string mailbox = "SharedTemplates", string folder = "Calendar", string item = "CustomMeetingRequest", string body = "Template body")
    {
      // A fresh GUID folder for each call keeps runs from sharing a profile.
      string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
      Directory.CreateDirectory(Path.Combine(dir, mailbox, folder));
      // The file name is the item's subject, which Find matches against the filter.
      File.WriteAllText(Path.Combine(dir, mailbox, folder, item), body);
      return dir;
    }

    // Runs the stand-in Outlook and returns what it printed; a timer closes each message box and
    // keeps its text.
    string Run(params string[] args)
    {
      TextWriter console = Console.Out;
      StringWriter output = new StringWriter();
      // Ticks arrive only through a message loop, which a modal message box runs, so boxes are
      // closed while the add-in waits on them.
      using (Timer timer = new Timer { Interval = 200 })
      {
        timer.Tick += (s, e) =>
        {
          // Copied to a list because closing a form changes OpenForms.
          foreach (Form box in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
          {
            // Reads the form's private msgbox_text field, so this works only where a message box
            // is a managed Form with that field.
            boxes.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
            box.Close();
          }
        };
        timer.Start();
        Console.SetOut(output);
        try
        {
          Program.Main(args);
        }
        finally
        {
          // Restored even if Main throws, so later output is not lost.
          Console.SetOut(console);
        }
      }
      // Normalized so the assertions can use "\n" on any platform.
      return output.ToString().Replace(Environment.NewLine, "\n");
    }

    [Fact]
    public void RegisteringWritesTheKeyThatLoadsTheAddin()
    {
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key))
      {
        Assert.Equal(Tag, key.GetValue("FriendlyName"));
        Assert.Equal("https://www.vendor.example/custommeetingrequest.shtml", key.GetValue("Description"));
        Assert.Equal(3, key.GetValue("LoadBehavior"));
      }
      Assert.StartsWith("Loaded CustomMeetingRequest.AddinModule\n", Run(Addin, Profile()));

      Program.Main(new[] { "unregister", Addin });
      Assert.Null(Registry.CurrentUser.OpenSubKey(Key));
      // With the key gone no module loads: the subject is unchanged and the null body prints as
      // empty.
      Assert.Equal("Subject: Review\nBody: \n", Run(Addin, Profile(), "Review"));
    }

    [Fact]
    public void NewMeetingsGetTheTemplateBodyAndTheTagOnce()
    {
      // The four subjects cover a normal meeting, an empty subject, an already tagged subject and
      // a plain appointment, which stays untouched.
      string output = Run(Addin, Profile(), "Review", "", Tag + " Plan", "appointment:Lunch");
      Assert.Empty(boxes);
      Assert.Equal("Loaded CustomMeetingRequest.AddinModule\n" +
        "Subject: " + Tag + " Review\nBody: Template body\n" +
        "Subject: " + Tag + "\nBody: Template body\n" +
        "Subject: " + Tag + " Plan\nBody: Template body\n" +
        "Subject: Lunch\nBody: \n", output);

      // An empty template body cannot be copied; the user's clipboard must not be pasted instead.
      Clipboard.SetText("Unrelated");
      // The expected body is empty, not "Unrelated".
      Assert.EndsWith("Subject: " + Tag + " Review\nBody: \n", Run(Addin, Profile(body: ""), "Review"));
    }

    [Fact]
    public void ShutdownReleasesWhatTheModuleHolds()
    {
      Run(Addin, Profile(), "Review");
      // The last module constructed, which is the one Run loaded, because registration's instances
      // were created earlier.
      ADXAddinModule module = ADXAddinModule.CurrentInstance;
      // These names must match the module's private fields.
      Func<string, object> field = name => module.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);
      // False means RemoveConnection cleared the item.
      Assert.False(((ADXOutlookItemEvents)field("outlookItemEvents")).IsConnected);
      Assert.Null(field("wFormattedText"));
      Assert.Null(field("AppointmentItemTemplate"));
    }

    [Theory]
    [InlineData("Other", "Calendar", "CustomMeetingRequest", "Cannot resolve the shared mailbox name 'SharedTemplates'.")]
    [InlineData("SharedTemplates", "Inbox", "CustomMeetingRequest", "Cannot get the default Calendar folder")]
    [InlineData("SharedTemplates", "Calendar", "Other", "Cannot open the meeting request template")]
    public void WithoutTheTemplateStartupShowsTheFailedStepAndMeetingsGetTheTagOnly(string mailbox, string folder, string item, string message)
    {
      string output = Run(Addin, Profile(mailbox, folder, item), "Review");
      // The caption and text are joined as Run records them. Exactly one box must appear, naming
      // the step that failed.
      Assert.StartsWith("CustomMeetingRequest add-in: " + message, Assert.Single(boxes));
      // The meeting still gets the tag, but its body stays empty.
      Assert.EndsWith("Subject: " + Tag + " Review\nBody: \n", output);
    }

    [Fact]
    public void SavedMeetingIsLeftAlone()
    {
      Application app = new Application(Profile());
      // Loaded directly by type name, with no registry lookup and no timer, so the default profile
      // must not produce a message box.
      ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(Assembly.LoadFrom(Addin).GetType("CustomMeetingRequest.AddinModule"));
      module.OnConnection(app);
      module.OnStartupComplete();
      // A non-null EntryID marks the item as already saved.
      AppointmentItem saved = new AppointmentItem { EntryID = "0001", MeetingStatus = 1, Subject = "Review", Body = "Notes" };
      app.Load(saved);
      saved.Display();
      module.OnDisconnection();
      Assert.Equal("Review", saved.Subject);
      Assert.Equal("Notes", saved.Body);
    }
  }
}
