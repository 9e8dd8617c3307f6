/*
 * Declares the Win32 call that gives the current user's default UI language as a LANGID.
 */
using System.Runtime.InteropServices;

namespace Torritix.Tribbles.ContentUpdate.Common
{
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll")]
        internal static extern ushort GetUserDefaultUILanguage();
    }
}
