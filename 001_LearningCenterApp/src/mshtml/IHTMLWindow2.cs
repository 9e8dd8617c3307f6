/*
 * COM interop declaration of the MSHTML window interface with three members: item, execScript and
 * scrollBy. It derives from the frames collection interface and redeclares item with new, so the
 * default member at DispId 0 is declared on the window interface as well.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [TypeIdentifier]
    [DefaultMember("item")]
    [Guid("332C4427-26CB-11D0-B483-00C04FD90119")]
    public interface IHTMLWindow2 : IHTMLFramesCollection2
    {
        [return:MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0)]
        new object item([In, MarshalAs(UnmanagedType.Struct)] ref object pvarIndex);
        /// <summary>
        /// Runs a code string in the window and returns its result as a VARIANT. If no language is
        /// given, it uses "JScript".
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(0x48d)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        object execScript([MarshalAs(UnmanagedType.BStr, SafeArraySubType=VarEnum.VT_EMPTY), In] string code, [Optional, DefaultParameterValue("JScript"), MarshalAs(UnmanagedType.BStr, SafeArraySubType=VarEnum.VT_EMPTY), In] string language);
        /// <summary>
        /// Scrolls the window by the given integer x and y amounts.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x48f)]
        void scrollBy([In] int x, [In] int y);
    }
}
