/*
 * Declares only the parts of Word's Document and Range COM interfaces that the add-in calls.
 * TypeIdentifier with the GUIDs makes them match Word's own interop types, so the Word editor
 * object can be cast to Document.
 */
namespace Microsoft.Office.Interop.Word
{
    using System.Reflection;
    using System.Runtime.InteropServices;
    [ComImport, TypeIdentifier]
    [GuidAttribute("0002096B-0000-0000-C000-000000000046")]
    [DefaultMemberAttribute("Name")]
    public interface _Document
    {
        /// <summary>
        /// With no arguments, the range spans the whole document.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x7d0)]
        Range Range([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Start, [In, MarshalAs(UnmanagedType.Struct), Optional] ref object End);
    }

    [ComImport, Guid("0002096B-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Document : _Document
    {
    }

    [ComImport, Guid("0002095E-0000-0000-C000-000000000046"), DefaultMemberAttribute("Text"), TypeIdentifier]
    public interface Range
    {
        /// <summary>
        /// Gets or sets the range's content together with its formatting. It returns a Range that
        /// Copy and Paste can act on.
        /// </summary>
        [DispId(2)]
        Range FormattedText { [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }

        [DispId(120)]
        void Copy();
        [DispId(0x79)]
        void Paste();
    }
}
