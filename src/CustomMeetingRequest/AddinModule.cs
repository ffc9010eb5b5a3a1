/*
 * Turns a shared mailbox's calendar item into a body template for new Outlook meetings. At startup
 * the add-in resolves the "SharedTemplates" mailbox, opens its calendar and keeps the appointment
 * whose subject is 'CustomMeetingRequest'; any failure along that chain is reported once in a
 * message box. Each appointment Outlook loads gets the single item-event sink attached to it.
 * ModifyNewMessage, for an unsaved meeting, copies the template's formatted body through the
 * clipboard into the new item's Word editor and tags the subject. It depends on the template item
 * found at startup and on the body it caches from that item.
 */
namespace CustomMeetingRequest
{
  using System;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;
  using System.ComponentModel;
  using AddinExpress.MSO;

  using Microsoft.Office.Interop.Outlook;
  using Microsoft.Office.Interop.Word;

  [ProgId("CustomMeetingRequest.AddinModule")]
  [Guid("8ECAC9CC-3122-485D-98B0-7A2C2E887277")]
  public partial class AddinModule : ADXAddinModule
  {
    //Shared Templates shared mailbox name
    private const string sSharedTemplates = "SharedTemplates";

    private IContainer components;
    private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookAppEvents1;

    /// <summary>
    /// One sink is reused for every loaded appointment, so only the most recently loaded item is
    /// watched.
    /// </summary>
    private OutlookItemEventsClass1 outlookItemEvents = null;

    /// <summary>
    /// Formatted body of the template, read on first use and reused for every later meeting until
    /// finalize clears it.
    /// </summary>
    private Range wFormattedText = null;
    private Boolean blnFirstTimeAfterStartup = true;

    /// <summary>
    /// Template appointment found at startup; stays null if any lookup step failed.
    /// </summary>
    private AppointmentItem AppointmentItemTemplate = null;
    private string sAddinName = string.Empty;
    /// <summary>
    /// Assembly name plus " (DEMO)": an assembly named CustomMeetingRequest gives
    /// "CustomMeetingRequest (DEMO)".
    /// </summary>
    private string sDemoTag = string.Empty;

    public AddinModule()
    {
      System.Windows.Forms.Application.EnableVisualStyles();

      // Required by Windows Forms 
      InitializeComponent();
      // Please add any initialization code to the AddinInitialize event handler

    }

    // Required by Designer
    #region override functions
    //*************************************************************************
    //* Implementation of IContainerProvider
    //*************************************************************************
    public override System.ComponentModel.IContainer GetContainer()
    {
      // Created lazily, so callers get a container even before InitializeComponent has run.
      if (components == null)
          components = new System.ComponentModel.Container();
      return components;
    }
    //*************************************************************************
    //* Handling the Add-in registry key for VSTO add-ins
    //*************************************************************************
    [ComRegisterFunction]
    public static void AddinRegister(Type t)
    {
      // Runs when the assembly is registered for COM, which is what lets Office find and load the
      // add-in.
      AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
    }
    [ComUnregisterFunction]
    public static void AddinUnregister(Type t)
    {
      AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
    }

    //*********************************************************
    // un-initializes all of UI controls, for VSTO support only
    //*********************************************************
    public override void UninstallControls()
    {
      base.UninstallControls();
    }

    #endregion

    #region Add-in Express automatic code

    //*********************************************************
    // Don't remove/modify the following code!
    // If you want to put a code in this method, use the AddinInitialize event
    //*********************************************************
    public static new AddinModule CurrentInstance
    {
      get	{return ADXAddinModule.CurrentInstance as AddinModule;}
    }

    /// <summary>
    /// Null when the host application is not Outlook.
    /// </summary>
    public new Microsoft.Office.Interop.Outlook._Application OutlookApp
    {
      get{return base.HostApplication as Microsoft.Office.Interop.Outlook._Application;}
    }
    #endregion

    private void AddinModule_AddinInitialize(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Releases what the module holds: the item sink is disconnected, and the cached template body
    /// and the template item are dropped.
    /// </summary>
    private void AddinModule_AddinFinalize(object sender, System.EventArgs e)
    {
      // Disconnects only a live connection, so finalize also works when no appointment was ever
      // loaded.
      if (outlookItemEvents != null && outlookItemEvents.IsConnected)
      {
        outlookItemEvents.RemoveConnection();
      }
      wFormattedText = null;
      AppointmentItemTemplate = null;
    }

    //*********************************************************
    // Put your initialization code into the AddinStartupComplete event handler
    //*********************************************************
    private void AddinModule_AddinStartupComplete(object sender, System.EventArgs e)
    {
      sAddinName = typeof(AddinModule).Assembly.GetName().Name;
      sDemoTag = sAddinName + " (DEMO)";
      string sErrorMsg = string.Empty;

      NameSpace outlookNS = null;
      try
      {
        // Each COM step swallows its exception and leaves its variable null; the null check after
        // it turns the failure into the message shown at the end.
        outlookNS = OutlookApp.GetNamespace("MAPI");
      }
      catch
      {
      }
      if (outlookNS != null)
      {
        Recipient sharedMailbox = null;
        try
        {
          sharedMailbox = outlookNS.CreateRecipient(sSharedTemplates);
        }
        catch
        {
        }
        if (sharedMailbox != null)
        {
          // The name must resolve before GetSharedDefaultFolder can open that mailbox's calendar.
          sharedMailbox.Resolve();
          if (!sharedMailbox.Resolved)
          {
            sErrorMsg = "Cannot resolve the shared mailbox name 'SharedTemplates'." + "\n\r" + "Make sure the shared mailbox 'SharedTemplates' exists and accessible.";
          }
          else
          {
            MAPIFolder tplCalendar = null;
            try
            {
              tplCalendar = outlookNS.GetSharedDefaultFolder(sharedMailbox, OlDefaultFolders.olFolderCalendar);
            }
            catch
            {
            }
            if (tplCalendar == null)
            {
              sErrorMsg = "Cannot get the default Calendar folder of the shared mailbox 'SharedTemplates'.";
            }
            else
            {
              try
              {
                // Find returns the first match; the 'as' cast yields null when that item is not an
                // appointment.
                AppointmentItemTemplate = tplCalendar.Items.Find("[Subject] = 'CustomMeetingRequest'") as AppointmentItem;
              }
              catch
              {
              }
              if (AppointmentItemTemplate == null)
              {
                sErrorMsg = "Cannot open the meeting request template with subject 'CustomMeetingRequest'" + " " + "in the default Calendar folder of the shared mailbox 'SharedTemplates'.";
              }
              tplCalendar = null;
            }
          }
          sharedMailbox = null;
        }
        outlookNS = null;

        // Only the failure that stopped the chain is reported. If the MAPI namespace itself could
        // not be obtained, no message appears at all.
        if (!string.IsNullOrEmpty(sErrorMsg))
        {
          System.Windows.Forms.MessageBox.Show(sErrorMsg, sAddinName + " add-in", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
      }
    }

    /// <summary>
    /// Ignores non-appointment items. Before connecting to a new item, the shared sink drops its
    /// previous connection, and connection errors are swallowed so item loading in Outlook goes on.
    /// </summary>
    private void DoItemLoad(object item)
    {
      if (item is AppointmentItem)
      {
        if (outlookItemEvents == null)
        {
          outlookItemEvents = new OutlookItemEventsClass1(this);
        }
        if (outlookItemEvents != null)
        {
          if (outlookItemEvents.IsConnected == true)
          {
            try
            {
              outlookItemEvents.RemoveConnection();
            }
            catch
            {
            }
          }
          try
          {
            outlookItemEvents.ConnectTo(item as AppointmentItem, true);
          }
          catch
          {
          }
        }
      }
    }

    /// <summary>
    /// Acts only on a meeting without an EntryID, meaning it has not been saved yet. Plain
    /// appointments and meetings that already exist are left as they are.
    /// </summary>
    internal void ModifyNewMessage(object item)
    {
      AppointmentItem ai = item as AppointmentItem;
      if (ai != null)
      {
        if (string.IsNullOrEmpty(ai.EntryID) && ai.MeetingStatus == OlMeetingStatus.olMeeting)
        {
          // This is a new meeting item.

          Microsoft.Office.Interop.Word.Document wTplDoc = null;
          Microsoft.Office.Interop.Word.Range wRange = null;
          // The template is read only once. If reading fails, the cache stays null and the next
          // new meeting tries again.
          if (wFormattedText == null)
          {
            // Copy the source text of the meeting
            Microsoft.Office.Interop.Outlook.Inspector wInsp = null;
            try
            {
              // If the template was not found at startup, this throws on null, and the catch
              // leaves wInsp null.
              wInsp = AppointmentItemTemplate.GetInspector;
            }
            catch
            {
            }
            if (wInsp != null)
            {
              try
              {
                wTplDoc = wInsp.WordEditor as Microsoft.Office.Interop.Word.Document;
              }
              catch
              {
              }
              if (wTplDoc != null)
              {
                wRange = wTplDoc.Range();
                try
                {
                  // FormattedText carries the body's formatting as well as its text.
                  wFormattedText = wRange.FormattedText;
                }
                catch
                {
                }
                wTplDoc = null;
              }
              wInsp = null;
            }
            blnFirstTimeAfterStartup = false;
          }

          if (wFormattedText != null)
          {
            bool blnCopied = false;
            try
            {
              // Copy goes through the system clipboard and replaces whatever it held.
              wFormattedText.Copy();
              blnCopied = true;
            }
            catch
            {
            }

            wTplDoc = null;
            try
            {
              wTplDoc = ai.GetInspector.WordEditor as Microsoft.Office.Interop.Word.Document;
            }
            catch
            {
            }
            // Without a copied template, the clipboard holds the user's own data: nothing is pasted.
            if (wTplDoc != null && blnCopied)
            {
              wRange = null;
              try
              {
                wRange = wTplDoc.Range();
              }
              catch
              {
              }
              if (wRange != null)
              {
                Microsoft.Office.Interop.Word.Range wPasteRange = null;
                try
                {
                  // A range over the whole new body: pasting here replaces the item's existing
                  // body with the template.
                  wPasteRange = wRange.FormattedText;
                }
                catch
                {
                }
                if (wPasteRange != null)
                {
                  try
                  {
                    wPasteRange.Paste();
                  }
                  catch
                  {
                  }
                  wPasteRange = null;
                }
                wRange = null;
              }
              wTplDoc = null;
            }
          }

          // Example: an empty subject becomes "X (DEMO)", and " Budget " becomes "X (DEMO)
          // Budget". A subject that already contains the tag is left alone, so repeated calls do
          // not stack it.
          if (string.IsNullOrEmpty(ai.Subject))
          {
            ai.Subject = sDemoTag;
          }
          else
          {
            if (!ai.Subject.Contains(sDemoTag))
            {
              ai.Subject = sDemoTag + " " + ai.Subject.Trim();
            }
          }
        }
      }
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.adxOutlookAppEvents1 = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
      this.AddinName = "CustomMeetingRequest (DEMO)";

      this.Description = "https://www.vendor.example/custommeetingrequest.shtml";
      this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;

      this.AddinFinalize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinFinalize);
      this.AddinInitialize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
      this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
      this.adxOutlookAppEvents1.ItemLoad += new AddinExpress.MSO.ADXOlItemLoad_EventHandler(this.DoItemLoad);
    }
    #endregion
    /// <summary>
    /// Disposing the container also disposes the Outlook app-events component created in
    /// InitializeComponent.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
          components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
