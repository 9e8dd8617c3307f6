/*
 * Removes an installed Torritix content package and what it leaves behind on Windows. It finds the
 * package's product code in the 32-bit view of the machine uninstall registry and runs a silent
 * msiexec uninstall. It also deletes leftover data folders, font files and uninstall registry
 * keys. Every step is appended to a log file in the Windows Temp folder. A version string chooses
 * the install-location keyword: "1.0" maps to "My Torritix Learning Center", any other value to
 * "Torritix Help & Support". GetProductCode is the registry scan that both uninstall lookups
 * share.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace Installation
{
    /// <summary>
    /// Has no fields, so its methods share state only through return values, the registry, the file
    /// system and the common log file.
    /// </summary>
    public class Installer
    {
        /// <summary>
        /// Returns true only when msiexec reports success. It returns false when no registry entry
        /// matches the version's keyword or when the uninstall ends with any other exit code.
        /// </summary>
        public static bool UninstallDLC(string version)
        {
            WriteLogToFile(string.Format("Call UninstallDLC {0}", version));

            string installlocation = string.Empty;

            // The comparison is exact, so only "1.0" selects the older location; "2.0" or "1.00"
            // both select the newer one.
            if (version.Equals("1.0"))
            {
                installlocation = "My Torritix Learning Center";
            }
            else
            {
                installlocation = "Torritix Help & Support";
            }

            // Only the first registry match is used, so if several entries carry the keyword, just
            // the first one found is uninstalled.
            ProductInformation pinfo = GetDLCValidProductCode(installlocation);

            // A null here means the scan matched nothing, because unused slots in the scan's
            // result array stay null.
            if(pinfo==null)
            {
                WriteLogToFile(string.Format("DLC {0} not exist on the box.", version));
                return false;
            }

            WriteLogToFile(string.Format("DLC {0} product code is {1}, version number is {2}", version, pinfo.Productcode, pinfo.Productversion));


            int exitCode = -1;

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "MsiExec.exe";
            // /X uninstalls the given product code and /qn suppresses all installer UI, so
            // WaitForExit blocks without prompting anyone until msiexec ends.
            psi.Arguments = string.Format("/X{0} /qn", pinfo.Productcode);
            using (Process proc = Process.Start(psi))
            {
                proc.WaitForExit();
                exitCode = proc.ExitCode;
            }

            // Windows Installer uses 3010 for a success that still needs a reboot, so it counts as
            // success too.
            if (exitCode == 0 || exitCode == 3010) 
            {
                WriteLogToFile(string.Format("DLC {0} uninstall success.", pinfo.Productversion));
                return true;
            }
            else
            {
                WriteLogToFile(string.Format("DLC {0} uninstall failed.", pinfo.Productversion));
                return false;
            }
              
        }

        /// <summary>
        /// Each entry goes through DeleteFile, which removes it whether it is a file or a folder,
        /// so names like ContentRepo and Downloads are handled either way. Return values are
        /// ignored, so one entry that stays locked does not stop the others.
        /// </summary>
        public static void DeleteDLCLegacyFiles()
        {
            WriteLogToFile(string.Format("DeleteDLCLegacyFiles start"));
            string commonpath = Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                 @"Torritix\My Torritix Learning Center\");          
            
            DeleteFile(Path.Combine(commonpath, "ContentRepo"));
            DeleteFile(Path.Combine(commonpath, "StartGuide"));
            DeleteFile(Path.Combine(commonpath, "beautyshot.png"));
            DeleteFile(Path.Combine(commonpath, "CacheData.dat"));
            DeleteFile(Path.Combine(commonpath, "SelfUpdateContractDate.bat"));
            DeleteFile(Path.Combine(commonpath, "Downloads"));
        }

        public static void RemoveMuseoFonts()
        {
            // Lower- and upper-case spellings are both listed, and each is tried on its own; a
            // spelling that isn't present is skipped by the File.Exists check.
            string[] fontslist = new string[] {"museoForTorritix_100.otf",  
                                      "museoForTorritix_300.otf",
                                      "museoForTorritix_700.otf",
                                      "museoSansForTorritix_100.otf",
                                      "museoSansForTorritix_100_Italic.otf",
                                      "museoSansForTorritix_300.otf",
                                      "museoSansForTorritix_300_Italic.otf",
                                      "museoSansForTorritix_500.otf",
                                      "museoSansForTorritix_500_Italic.otf",
                                      "museoSansForTorritix_700.otf",
                                      "museoSansForTorritix_700_Italic.otf",
                                      "MuseoForTorritix_100.otf",
                                      "MuseoForTorritix_300.otf",
                                      "MuseoForTorritix_700.otf",
                                      "MuseoSansForTorritix_100.otf",
                                      "MuseoSansForTorritix_100_Italic.otf",
                                      "MuseoSansForTorritix_300.otf",
                                      "MuseoSansForTorritix_300_Italic.otf",
                                      "MuseoSansForTorritix_500.otf",
                                      "MuseoSansForTorritix_500_Italic.otf",
                                      "MuseoSansForTorritix_700.otf",
                                      "MuseoSansForTorritix_700_Italic.otf"};

            foreach(string f in fontslist)
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                                         "Fonts", f);
                // The per-file try keeps one locked or protected font from stopping the loop.
                // Unlike DeleteFile, a failure here is logged once and not retried.
                try
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                catch (Exception ex)
                {
                    WriteLogToFile(string.Format("RemoveMuseoFonts file {0} failed. Error is {1}", path, ex.Message));
                }                
            }

            string fonstpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                @"Torritix\Torritix Help & Support\ContentRepo\Assets\Fonts\");
            try
            {
                if(Directory.Exists(fonstpath))
                {
                    // The recursive delete also removes the subfolders of the fonts folder inside
                    // the newer package's content repository.
                    Directory.Delete(fonstpath, true);
                }
            }
            catch (Exception ex)
            {
                WriteLogToFile(string.Format("RemoveMuseoFonts directory {0} failed. Error is {1}", fonstpath, ex.Message));
            } 
            

            WriteLogToFile("RemoveMuseoFonts file finished.");
        }

        /// <summary>
        /// Removes the uninstall entry whose key name is exactly "InstallShield_" plus name. For
        /// example, name "{P}" matches key "InstallShield_{P}" but not a key named "{P}". It uses
        /// the same 32-bit view in which GetProductCode finds product codes.
        /// </summary>
        public static void DeleteRegistry(string name)
        {
            try
            {
                string regnamekeyword = "InstallShield_" + name;
                string regRootKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

                WriteLogToFile(string.Format("DeleteRegistry enter with name: {0}", name));

                // The key is opened writable so DeleteSubKeyTree can run. If opening or deleting
                // throws, the outer catch logs it and no further key is touched.
                using (RegistryKey Registry32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey UninstallKey = Registry32.OpenSubKey(regRootKey, true))
                {
                    // GetSubKeyNames returns a snapshot array, so deleting a key inside the loop
                    // does not disturb the enumeration.
                    foreach (string subKeyName in UninstallKey.GetSubKeyNames())
                    {
                        if (subKeyName.Equals(regnamekeyword))
                        {
                            UninstallKey.DeleteSubKeyTree(regnamekeyword);
                            WriteLogToFile(string.Format("DeleteRegistry key {0} success", regnamekeyword));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogToFile(string.Format("DeleteRegistry key {0} failed. Error is {1}", name, ex.Message));
            }
        }

        /// <summary>
        /// Unlike DeleteRegistry, this matches on the InstallLocation value instead of the key
        /// name. It uses the same version-to-keyword rule as UninstallDLC and deletes every entry
        /// that matches.
        /// </summary>
        public static void DeleteRegistryDirectly(string version)
        {
            try
            {
                string regRootKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    RegistryKey UninstallKey = baseKey.OpenSubKey(regRootKey, true);
                    foreach (string subKeyName in UninstallKey.GetSubKeyNames())
                    {
                        // The inner try limits a failure to the current subkey, so the scan goes
                        // on with the next one.
                        try
                        {
                            RegistryKey programKey = UninstallKey.OpenSubKey(subKeyName);

                            foreach (string valueName in programKey.GetValueNames())
                            {
                                if (valueName.Equals("InstallLocation"))
                                {
                                    object value = programKey.GetValue(valueName);
                                    // A null value returns from the whole method, so subkeys after
                                    // this one are not examined.
                                    if (value == null) return;
                                    string location = value.ToString();
                                    string keyword = "My Torritix Learning Center";
                                    if (!version.Equals("1.0"))
                                    {
                                        keyword = "Torritix Help & Support";
                                    }

                                    // This is a case-sensitive substring test, so a location such
                                    // as a folder path ending in "Torritix Help & Support\"
                                    // matches anywhere inside the string.
                                    if (!string.IsNullOrEmpty(location) && location.Contains(keyword))
                                    {
                                        // The delete goes through the writable parent key;
                                        // programKey was opened read-only and is used only to read
                                        // values.
                                        UninstallKey.DeleteSubKeyTree(subKeyName);
                                        WriteLogToFile(string.Format("DeleteRegistryDirectly delete key \"{0}\" success", subKeyName));
                                    }
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            WriteLogToFile(string.Format("DeleteRegistryDirectly delete key \"{0}\" exception: {1}", subKeyName, ex.Message));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogToFile(string.Format("DeleteRegistryDirectly key failed. Error is {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns the ten-slot array from GetProductCode. Matches fill the slots from index 0 and
        /// the rest stay null, so the first null marks the end of the matches.
        /// </summary>
        public static ProductInformation[] GetDLCAll20ProductCode()
        {
            return GetProductCode("Torritix Help & Support", RegistryView.Registry32);
        }

        /// <summary>
        /// Writes one line per call, such as "&lt;local time&gt;: InstallerDll Call UninstallDLC
        /// 2.0", to a fixed file. The file is opened and closed on every call, so it is not held
        /// open between entries.
        /// </summary>
        public static void WriteLogToFile(string loginfo)
        {
            string logFilename = Path.Combine(
                                    Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                                    "Temp",
                                    "DLC_InstallationTool_Debug_log.txt");

            // Both branches write the same line: AppendText keeps earlier entries, while new
            // StreamWriter creates the file when it is absent. There is no catch here, so an I/O
            // error propagates to the caller, even when logging is called from inside a catch
            // block.
            if (File.Exists(logFilename))
            {
                // Create a writer and open the file:
                using (StreamWriter log = File.AppendText(logFilename))
                {
                    log.Write(string.Format("{0}: {1} {2}\r\n", DateTime.Now.ToString(), "InstallerDll", loginfo));
                }
            }
            else
            {
                // Create a writer and open the file:
                using (StreamWriter log = new StreamWriter(logFilename))
                {
                    log.Write(string.Format("{0}: {1} {2}\r\n", DateTime.Now.ToString(), "InstallerDll", loginfo));
                }
            }
        }

        /// <summary>
        /// Takes slot 0 of the scan result. Because GetProductCode always returns an array, the
        /// result is null exactly when no subkey matched.
        /// </summary>
        private static ProductInformation GetDLCValidProductCode(string installlocation)
        {
            ProductInformation[] pList = GetProductCode(installlocation, RegistryView.Registry32);

            if (pList != null)
            {
                return pList[0];
            }
            return null;
        }

        /// <summary>
        /// Treats path as both a file and a folder in one pass. A missing file or folder is only
        /// logged, and IsSuccess becomes true after any attempt that throws nothing.
        /// </summary>
        private static bool DeleteFile(string path)
        {
            bool IsSuccess = false;
            // A file that stays locked is given up after ten tries, a second apart.
            for (int attempt = 1; !IsSuccess && attempt <= 10; attempt++)
            {
                try
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                        WriteLogToFile(string.Format("DLC delete file {0} success ", path));
                    }
                    else
                    {
                        WriteLogToFile(string.Format("file {0} is not exist ", path));
                    }

                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                        WriteLogToFile(string.Format("DLC delete file {0} success ", path));
                    }
                    else
                    {
                        WriteLogToFile(string.Format("folder {0} is not exist ", path));
                    }

                    IsSuccess = true;
                }
                catch (Exception ex)
                {
                    WriteLogToFile("DLC delete file failed with excetption: " + ex.Message);
                    // Waits one second before the next attempt. After the tenth failure the method
                    // returns false, having spent about ten seconds sleeping.
                    System.Threading.Thread.Sleep(1000);
                }
            }
            return IsSuccess;
        }

        /// <summary>
        /// Scans every uninstall subkey in the given registry view. For each subkey whose
        /// InstallLocation contains the keyword, it records one ProductInformation per
        /// brace-prefixed segment of the subkey name.
        /// </summary>
        private static ProductInformation[] GetProductCode(string installlocationKeyword, RegistryView view)
        {
            // Capacity is fixed at ten and slots fill in order. An eleventh match throws
            // IndexOutOfRangeException inside the per-subkey try, which logs it and records
            // nothing for that segment.
            ProductInformation[] plist = new ProductInformation[10];

            string regRootKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            RegistryKey Registry32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);

            // Opened read-only, because this method only reads.
            RegistryKey UninstallKey = Registry32.OpenSubKey(regRootKey);

            string[] subKeyNames = UninstallKey.GetSubKeyNames();

            string productVersion = string.Empty;
            string installdate = string.Empty ;
            string installlocation = string.Empty;

            int i = 0;
            foreach (string subKeyName in subKeyNames)
            {
                try
                {
                    RegistryKey programKey = UninstallKey.OpenSubKey(subKeyName);
                    // "as string" yields null for values that are not strings, such as a DWORD.
                    // Both values are reread for every subkey, so a previous key's values do not
                    // carry over.
                    productVersion = programKey.GetValue("DisplayVersion") as string;
                    installdate = programKey.GetValue("InstallDate") as string;

                    foreach (string valueName in programKey.GetValueNames())
                    {
                        if (valueName.Equals("DisplayVersion"))
                        {
                            productVersion = programKey.GetValue(valueName) as string;
                        }
                        
                        if (valueName.Equals("InstallDate"))
                        {
                            installdate = programKey.GetValue(valueName) as string;
                        }

                        if (valueName.Equals("InstallLocation"))
                        {
                            object value = programKey.GetValue(valueName);
                            if (value != null && value.ToString().Contains(installlocationKeyword))
                            {
                                installlocation = value.ToString();

                                // A subkey "InstallShield_{P}" splits into "InstallShield" and
                                // "{P}", giving product code "{P}". A subkey named just "{P}" also
                                // yields "{P}", and a name with no brace-prefixed segment records
                                // nothing.
                                string[] parts = subKeyName.Split('_');
                                foreach (string p in parts)
                                {
                                    if (p.StartsWith("{"))
                                    {
                                        plist[i] = new ProductInformation()
                                        {
                                            Productcode = p,
                                            Productversion = productVersion,
                                            InstalDate = installdate,
                                            InstallLocation = installlocation
                                        };

                                        WriteLogToFile(string.Format("Registry shows \"{0}\" productcode = {1}, version = {2}", installlocationKeyword, plist[i].Productcode, plist[i].Productversion));
                                        i += 1;
                                    }
                                }
                            }
                        }
                    }
                    programKey.Close();
                }
                catch (Exception ex)
                {
                    WriteLogToFile(string.Format("GetProductCode key \"{0}\" failed. Error is {1}", subKeyName, ex.Message));
                }
            }
            UninstallKey.Close();
            Registry32.Close();
            return plist;
        }
    }

    /// <summary>
    /// A plain data carrier filled by GetProductCode. Productcode keeps its braces, which is the
    /// form UninstallDLC passes to msiexec /X. The version and date are null when those registry
    /// values are missing or are not strings.
    /// </summary>
    public class ProductInformation
    {
        public string Productcode { set; get; }
        public string Productversion { set; get; }
        public string InstalDate { set; get; }
        public string InstallLocation { set; get; }
    }
}
