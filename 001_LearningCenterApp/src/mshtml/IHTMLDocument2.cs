/*
 * COM interop declaration of the MSHTML document interface with just two members: the parent
 * window and createStyleSheet. ComImport, Guid and TypeIdentifier let the runtime match it to the
 * same COM interface defined elsewhere. Every member is implemented by the runtime as a call into
 * the native object.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [TypeIdentifier]
    [Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    public interface IHTMLDocument2 : IHTMLDocument
    {
        [DispId(0x40a)]
        IHTMLWindow2 parentWindow { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][DispId(0x40a)][return: MarshalAs(UnmanagedType.Interface)] get; }
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x42f)]
        IHTMLStyleSheet createStyleSheet([In, MarshalAs(UnmanagedType.BStr, SafeArraySubType=VarEnum.VT_EMPTY)] [Optional, DefaultParameterValue("")] string bstrHref, [In, Optional, DefaultParameterValue(-1)] int lIndex);
    }
}
