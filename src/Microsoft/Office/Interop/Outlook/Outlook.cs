/*
 * Declares the Outlook calls the add-in needs, chained by return types: from the application a
 * namespace, from it a recipient to resolve, then that recipient's shared default folder, its
 * items, an item found there, its inspector and the inspector's Word editor. The types carry no
 * state. Each object must come from the call before it.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.InteropServices;
    /// <summary>
    /// Local COM type equivalence declarations, as in Word.cs: only the members this add-in calls,
    /// with the GUIDs, DispIds and enum values of Outlook's type library.
    /// </summary>
    [ComImport, Guid("00063001-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface _Application
    {
        [DispId(0x110)]
        NameSpace GetNamespace([In, MarshalAs(UnmanagedType.BStr)] string Type);
    }

    [ComImport, Guid("00063002-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface NameSpace
    {
        [DispId(0x210a)]
        Recipient CreateRecipient([In, MarshalAs(UnmanagedType.BStr)] string RecipientName);
        /// <summary>
        /// Fails with a COMException rather than returning null when the mailbox has no such
        /// folder, so a caller must catch it to report that step.
        /// </summary>
        [DispId(0x210c)]
        MAPIFolder GetSharedDefaultFolder([In, MarshalAs(UnmanagedType.Interface)] Recipient Recipient, [In] OlDefaultFolders FolderType);
    }

    [ComImport, Guid("00063045-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Recipient
    {
        [DispId(0x64)]
        bool Resolved { get; }
        /// <summary>
        /// Returns whether the name resolved and also updates Resolved.
        /// </summary>
        [DispId(0x71)]
        bool Resolve();
    }

    [ComImport, Guid("00063006-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface MAPIFolder
    {
        [DispId(0x3100)]
        Items Items { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("00063041-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Items
    {
        /// <summary>
        /// Returns a late-bound object, null when nothing matches, which the caller casts to
        /// AppointmentItem.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [DispId(0x62)]
        object Find([In, MarshalAs(UnmanagedType.BStr)] string Filter);
    }

    [ComImport, Guid("00063033-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface AppointmentItem
    {
        /// <summary>
        /// A new, unsaved item has no EntryID yet, which sets it apart from a saved one.
        /// </summary>
        [DispId(0xf01e)]
        string EntryID { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x8217)]
        OlMeetingStatus MeetingStatus { get; }
        [DispId(0x37)]
        string Subject { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// In Outlook's object model this is a property, so it is declared as one here.
        /// </summary>
        [DispId(0xf03e)]
        Inspector GetInspector { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("00063005-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Inspector
    {
        /// <summary>
        /// Typed object because it is a Word document, used late bound outside these declarations.
        /// </summary>
        [DispId(0x210f)]
        object WordEditor { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }

    [TypeIdentifier("00062FFF-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Outlook.OlDefaultFolders")]
    public enum OlDefaultFolders
    {
        /// <summary>
        /// Only the calendar member is declared; any other folder type needs its library value
        /// added here.
        /// </summary>
        olFolderCalendar = 9
    }

    [TypeIdentifier("00062FFF-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Outlook.OlMeetingStatus")]
    public enum OlMeetingStatus
    {
        olMeeting = 1
    }
}
