/*
 * Declares the P/Invoke entry points into user32 and wininet that the app calls, with the
 * constants, enum and DEVMODE layout these calls take or return.
 */
using System;
using System.Runtime.InteropServices;

namespace LearningCenterApp.Utils
{
    /// <summary>
    /// The user32 and wininet entries the app calls.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Action code for SystemParametersInfoSet: it sets whether pop-up menus open right-aligned
        /// or left-aligned to their menu bar item, taking the choice in param.
        /// </summary>
        public const uint SPI_SETMENUDROPALIGNMENT = 0x001C;

        /// <summary>
        /// Values GetAutoRotationState writes into its ref argument; AR_ENABLED (0) means screen
        /// auto-rotation is on.
        /// </summary>
        public enum ROTATE_STATE
        {
            AR_ENABLED = 0x0,
            AR_DISABLED = 0x1
        }

        public static class WindowConstant
        {
            /// <summary>
            /// ShowWindow commands: SW_HIDE hides the window; SW_SHOWNORMAL shows and activates it,
            /// restoring it from minimized or maximized.
            /// </summary>
            public const int SW_HIDE = 0;
            public const int SW_SHOWNORMAL = 1;
        }

        /// <summary>
        /// The sequential ANSI layout matches the ANSI DEVMODE taken by the Ansi
        /// EnumDisplaySettings and ChangeDisplaySettings below. Both 32-character strings are
        /// marshalled inline. Callers set dmSize to the marshalled size of this struct before
        /// calling EnumDisplaySettings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            /// <summary>
            /// Rotation of the display in 90-degree steps, from 0 to 3.
            /// </summary>
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }

        /// <summary>
        /// The # in EntryPoint binds the function to user32's export with ordinal 2507, so the C#
        /// name does not have to match an export name.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "#2507")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetAutoRotation([MarshalAs(UnmanagedType.Bool)] bool enable);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetAutoRotationState(ref ROTATE_STATE state);

        /// <summary>
        /// Unicode binds to FindWindowW; a null argument matches any class or title, and
        /// IntPtr.Zero comes back when no window matches.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Binds SystemParametersInfo under another name with an IntPtr last parameter, for actions
        /// that take their value in param; winIni says whether the change is saved and broadcast.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SystemParametersInfoSet(uint action, uint param, IntPtr vparam, uint winIni);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        /// <summary>
        /// Returns a DISP_CHANGE code: 0 means the mode was changed, negative values mean it
        /// failed.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern int ChangeDisplaySettings(ref DEVMODE devMode, int flags);

        /// <summary>
        /// True when the machine has a connection configured; description gets the
        /// INTERNET_CONNECTION flags, and reserved must be 0.
        /// </summary>
        [DllImport("wininet.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool InternetGetConnectedState(out int description, int reserved);

        /// <summary>
        /// Window procedure hook of the main window: it lets every message through.
        /// </summary>
        public static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // handled stays false, so WPF passes every message on to the next hook and the default
            // window procedure; the zero return is then ignored.
            return IntPtr.Zero;
        }
    }
}
