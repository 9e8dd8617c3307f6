/*
 * COM interop declaration of the MSHTML script element interface, with read-write src and text
 * properties. Each accessor is implemented by the runtime as a call into the native object, and
 * strings cross the boundary as BSTRs in both directions.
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
    [Guid("3050F28B-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLScriptElement
    {
        // Properties
        [DispId(0x3e9)]
        string src { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][DispId(0x3e9)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][DispId(0x3e9)][param: In][param: MarshalAs(UnmanagedType.BStr, SafeArraySubType=VarEnum.VT_EMPTY)] set; }

        /// <summary>
        /// Reads and writes the element's script text, marshaled as a BSTR both ways, just as src
        /// is.
        /// </summary>
        [DispId(0x3ee)]
        string text { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][DispId(0x3ee)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][DispId(0x3ee)][param: In][param: MarshalAs(UnmanagedType.BStr, SafeArraySubType=VarEnum.VT_EMPTY)] set; }
    }
}
