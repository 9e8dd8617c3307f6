/*
 * COM views of MSHTML objects. ComImport with InterfaceIsIDispatch makes each member call
 * late-bound through IDispatch::Invoke with its DispId, not through a vtable slot. The empty
 * interfaces have no members and only name a type for casts.
 */
using System.Runtime.InteropServices;

namespace mshtml
{
    // The MSHTML interfaces the app names beyond the ones in their own files, called through IDispatch
    // (IIDs and DISPIDs as in mshtml.h / mshtmdid.h).

    [ComImport]
    [Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument
    {
    }

    [ComImport]
    [Guid("3050F2E3-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLStyleSheet
    {
    }

    [ComImport]
    [Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLEventObj
    {
    }

    /// <summary>DispHTMLDocument</summary>
    [ComImport]
    [Guid("3050F55F-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
        /// <summary>
        /// The id goes out as a BSTR and the element comes back as an IDispatch pointer, so callers
        /// cast it to the element interface they need.
        /// </summary>
        [DispId(1088)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object getElementById([In, MarshalAs(UnmanagedType.BStr)] string v);

        [DispId(1089)]
        void focus();
    }

    /// <summary>DispHTMLDivElement</summary>
    [ComImport]
    [Guid("3050F50C-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDivElement
    {
        /// <summary>
        /// The unchecked cast lets a DISPID above int.MaxValue be written as the negative int that
        /// DispIdAttribute takes. Set-only, so a handler can be assigned but not read back.
        /// </summary>
        [DispId(unchecked((int)0x800117BC))]
        object onmousewheel { set; }
    }
}
