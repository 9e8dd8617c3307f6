/*
 * Sets two Internet Explorer feature-control DWORD values under HKEY_LOCAL_MACHINE for a given
 * process name. FEATURE_BROWSER_EMULATION is set to 11000 and FEATURE_NINPUT_LEGACYMODE to 0. Both
 * methods first look for a subkey named after the process and update the value only if it differs.
 * Otherwise they open or create the feature key itself and write a value named after the process.
 * Writing requires registry write access, and exceptions from either method are logged by
 * CheckBrowserEmulation.
 */
using Torritix.Tribbles.ContentManager.Plugins;
using Microsoft.Win32;
using System;

namespace Torritix.Tribbles.Plugins.ContentManager.Repositories
{
    /// <summary>
    /// This class is used to specify the IE browser emulation mode.
    /// </summary>
    class BrowserEmulationRepository
    {
        /// <summary>
        /// Checks the browser emulation.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        internal void CheckBrowserEmulation(string processName)
        {
            RegistryKey processEmuSubkey = null;
            try
            {
                uint targetValueData = 11000u;
                string emulationPath = @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

                // Opened writable so the value can be changed in place.
                processEmuSubkey = Registry.LocalMachine.OpenSubKey(emulationPath + "\\" + processName, true);

                if (null != processEmuSubkey)
                {
                    // If the subkey exists but holds no value with this name, GetValue returns
                    // null and this call throws. The catch below logs the exception, and the
                    // legacy input step is then skipped.
                    if (!processEmuSubkey.GetValue(processName).Equals(targetValueData))
                    {
                        processEmuSubkey.SetValue(processName, targetValueData, RegistryValueKind.DWord);
                    }
                }
                else
                {
                    // Fallback path: the value goes on the feature key itself, which OpenSubKey
                    // creates if it is absent.
                    processEmuSubkey = OpenSubKey(emulationPath);
                    if (null == processEmuSubkey)
                    {
                        PluginContext.Logger.Error("Failed to create the browser emulation key.");
                    }
                    else
                    {
                        processEmuSubkey.SetValue(processName, targetValueData, RegistryValueKind.DWord); 
                    }
                }

                // Runs inside the try, so its exceptions are logged here as well. It only runs
                // after the emulation value was handled without an exception.
                this.CheckLegacyInputMode(processName);
            }
            catch(Exception ex)
            {
                PluginContext.Logger.Error(ex); 
            }
            finally
            {
                // Closes whichever key was opened, the per-process subkey or the fallback feature
                // key.
                processEmuSubkey?.Close();
            }
        }

        /// <summary>
        /// Checks the input of the legacy mode.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        private void CheckLegacyInputMode(string processName)
        {
            uint targetValueData = 0u;
            string inputModePath = @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_NINPUT_LEGACYMODE";

            // Same lookup and fallback order as CheckBrowserEmulation, applied to the legacy input
            // mode feature.
            RegistryKey inputLegacyModeSubkey = Registry.LocalMachine.OpenSubKey(inputModePath + "\\" + processName, true);

            if (null != inputLegacyModeSubkey)
            {
                if (!inputLegacyModeSubkey.GetValue(processName).Equals(targetValueData))
                {
                    inputLegacyModeSubkey.SetValue(processName, targetValueData, RegistryValueKind.DWord);
                }
            }
            else
            {
                inputLegacyModeSubkey = OpenSubKey(inputModePath);
                if (null == inputLegacyModeSubkey)
                {
                    PluginContext.Logger.Error("Failed to create the legacy input mode key.");
                }
                else
                {

                    inputLegacyModeSubkey.SetValue(processName, targetValueData, RegistryValueKind.DWord); 
                }
            }

            // Closes the key only on the normal path; if an exception is thrown above, it
            // propagates to CheckBrowserEmulation before this line runs.
            inputLegacyModeSubkey?.Close();
        }

        /// <summary>
        /// Opens the sub key.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        private RegistryKey OpenSubKey(string path)
        {
            // Opens the key writable first and creates it only when missing, so an existing key is
            // reused as is.
            RegistryKey subKey = Registry.LocalMachine.OpenSubKey(path, true);
            if (null == subKey)
            {
                subKey = Registry.LocalMachine.CreateSubKey(path);
            }

            return subKey;
        }
    }
}
