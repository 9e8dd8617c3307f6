/*
 * Works out whether this machine is registered for a given user. The registry date value is
 * checked first; if it is missing or blank, a per-user registration file is read and searched for
 * a completion marker. A registry date counts as registered with that date. The file check yields
 * only a yes or no, so the date is left empty.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Torritix.Tribbles.Plugins.Warranty.Contracts;
using Microsoft.Win32;

namespace Torritix.Tribbles.Plugins.Warranty.Repositories
{
    /// <summary>
    /// RegistrationInfoRepoProvider.
    /// </summary>
    public class RegistrationInfoRepoProvider
    {
        /// <summary>
        /// The key is opened under HKEY_LOCAL_MACHINE, and the date is the value named by
        /// RegisteredKeyName.
        /// </summary>
        private const string RegisteredKeyPath = @"SOFTWARE\Torritix\Torritix Product Registration\Registration";
        private const string RegisteredKeyName = @"registeredDate";

        /// <summary>
        /// Gets the registration information.
        /// </summary>
        /// <param name="serviceTag">serviceTag.</param>
        /// <param name="userName">username.</param>
        /// <returns>RegistrationInfo</returns>
        public async Task<RegistrationInfo> GetRegistrationInfo(string serviceTag, string userName)
        {
            RegistrationInfo info = null;
            // GetRegisteredDate returns null when the key is absent and an empty string when the
            // value is absent, and IsNullOrEmpty sends both cases to the file check.
            string regDate = GetRegisteredDate();
            if (!string.IsNullOrEmpty(regDate))
            {
                info = new RegistrationInfo { IsRegistered = true, RegisteredDate = regDate };
            }
            else
            {
                // The file only records a status, never a date, so RegisteredDate is set to empty
                // below.
                bool isRegistered = await IsUserRegistered(serviceTag, userName);
                info = new RegistrationInfo { IsRegistered = isRegistered, RegisteredDate = string.Empty };
            }

            return info;
        }

        private async Task<bool> IsUserRegistered(string serviceTag, string userName)
        {
            // Presumably Power register always installed on the Windows drive

            string winFolder = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

            // Turns the Windows folder into the user's profile folder, for example C:\Windows into
            // C:\Users\<userName>. Only these two exact spellings are replaced, and every
            // occurrence of each is replaced.
            winFolder = winFolder.Replace(@"WINDOWS", @"Users\" + userName);
            winFolder = winFolder.Replace(@"Windows", @"Users\" + userName);

            string fileRelativePath = @"AppData\" + @"Local\" + @"Aviata\" + @"PowerRegister\" + @"Torritix\" + @"DEL1.aus";

            // The relative path is built with backslashes and converted to the platform separator
            // before it is combined.
            string registerInfoFilePath = Path.Combine(winFolder, fileRelativePath.Replace('\\', Path.DirectorySeparatorChar));

            if (File.Exists(registerInfoFilePath))
            {
                using (StreamReader fileStream = new StreamReader(File.OpenRead(registerInfoFilePath)))
                {
                    var fileContent = await fileStream.ReadToEndAsync();
                    if (!string.IsNullOrWhiteSpace(fileContent))
                    {
                        // This is a plain substring match, so case and spacing must match exactly.
                        // A missing file, an empty file or a whitespace-only file falls through to
                        // false.
                        return fileContent.Contains("<resource key=\"regstatus\">complete</resource>");
                    }
                }
            }
            
            return false;
        }

        private string GetRegisteredDate()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(RegisteredKeyPath);
            if (registryKey == null)
            {
                return null;
            }
            
            object registeredDate = registryKey.GetValue(RegisteredKeyName);
            // The key is closed before the value is converted, and a non-string registry value is
            // turned into text with ToString.
            registryKey.Close();
            if (registeredDate == null)
            {
                return string.Empty;
            }
            return registeredDate.ToString();
        }
    }
}
