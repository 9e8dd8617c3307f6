/*
 * Switches the display back to landscape when it is in portrait. It reads the current mode into a
 * DEVMODE that CreateDevmode pre-sizes, then swaps width and height. It resets the orientation and
 * applies the result only when the old orientation was 1 or 3.
 */
using System;

namespace LearningCenterApp.Utils
{
    public class RotateUtil
    {
        public static void RotateToLandscape()
        {
            NativeMethods.DEVMODE devMode = CreateDevmode();
            NativeMethods.EnumDisplaySettings(null, -1, ref devMode);
            // The swap happens on every call, but it is applied only in the portrait case;
            // 1080x1920 becomes 1920x1080.
            int tmp = devMode.dmPelsHeight;
            devMode.dmPelsHeight = devMode.dmPelsWidth;
            devMode.dmPelsWidth = tmp;
            bool wasPortrait = false;
            if (devMode.dmDisplayOrientation == 1)
            {
                devMode.dmDisplayOrientation = 0;
                wasPortrait = true;
            }
            else if (devMode.dmDisplayOrientation == 3)
            {
                devMode.dmDisplayOrientation = 0;
                wasPortrait = true;
            }
            // Any other orientation leaves the display untouched.
            if (wasPortrait)
            {
                NativeMethods.ChangeDisplaySettings(ref devMode, 9);
            }
        }

        private static NativeMethods.DEVMODE CreateDevmode()
        {
            NativeMethods.DEVMODE devmode = new NativeMethods.DEVMODE();
            devmode.dmDeviceName = new String(new char[32]);
            devmode.dmFormName = new String(new char[32]);
            // The struct's marshalled size is recorded in dmSize before the struct is passed to
            // native code.
            devmode.dmSize = (short)System.Runtime.InteropServices.Marshal.SizeOf(devmode);
            return devmode;
        }
    }
}
