/*
 * COM interop declaration of the MSHTML frames collection interface. It exposes only item, the
 * default member at DispId 0, which takes its index by reference as a VARIANT and returns a
 * VARIANT.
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
    [DefaultMember("item")]
    [TypeIdentifier]
    [Guid("332C4426-26CB-11D0-B483-00C04FD90119")]
    public interface IHTMLFramesCollection2
    {
        [return:MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0)]
        object item([In, MarshalAs(UnmanagedType.Struct)] ref object pvarIndex);
    }
}
