/*
 * Stand-in for the maker's agent framework (Torritix.Client.Framework): where the framework keeps
 * its files and registry settings. The host (014 BrandingContext) publishes the brand's data folder
 * and registry key as the AppDomain data "LocalData" and "LocalRegistry"; without them the
 * framework falls back to the same places for the brand "Torritix".
 */
using System;
using System.IO;

namespace Torritix.Client.Framework
{
    internal static class FrameworkPaths
    {
        internal const string CompanyName = "Torritix";

        /// <summary>%ProgramData%\Torritix (CommonApplicationData is /usr/share under Mono).</summary>
        internal static string DataRoot =>
            AppDomain.CurrentDomain.GetData("LocalData") as string
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName);

        /// <summary>HKLM subkey of the brand, Software\Torritix.</summary>
        internal static string RegistryRoot =>
            AppDomain.CurrentDomain.GetData("LocalRegistry") as string ?? "Software\\" + CompanyName;
    }
}
