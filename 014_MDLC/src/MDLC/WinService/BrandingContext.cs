/*
 * Supplies a fixed brand name and stores it in two AppDomain data slots: LocalRegistry, a Software
 * subkey, and LocalData, a folder under the common application data directory.
 */
using System;
using System.IO;

namespace MDLC.WinService
{
    internal static class BrandingContext
    {
        internal static string GetBranding()
        {
            return "Torritix";
        }

        internal static void SetContext()
        {
            string brand = GetBranding();
            AppDomain.CurrentDomain.SetData("LocalRegistry", $"Software\\{brand}");
            AppDomain.CurrentDomain.SetData("LocalData", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), brand));
            ServiceContext.Logger.Debug("Current brand: {0}", brand);
        }
    }
}
