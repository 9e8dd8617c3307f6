/*
 * Instance methods read from one HKLM key and write to another, both fixed at construction, and
 * log any failure before returning null or false. The static full-path helpers take the key on
 * each call and return null or false on failure without logging. Every call goes through Read and
 * Write, which open the subkey for that one call and dispose it.
 */
using System;
using Microsoft.Win32;
using Torritix.Tribbles.Common.Logging;

namespace Torritix.Tribbles.Common
{
    /// <summary>
    /// Reads and writes string values under HKEY_LOCAL_MACHINE. Paths are subkeys of HKLM
    /// (e.g. "SOFTWARE\Torritix\..."); a missing key or value reads as null.
    /// </summary>
    public class ConfigurationMgr
    {
        private readonly string readPath;
        private readonly string writePath;
        /// <summary>
        /// Must not be null: the catch blocks call it, so a null logger would turn a registry
        /// failure into a NullReferenceException.
        /// </summary>
        private readonly ILog logger;

        public ConfigurationMgr(string readPath, string writePath, ILog logger)
        {
            this.readPath = readPath;
            this.writePath = writePath;
            this.logger = logger;
        }

        public string GetValue(string name)
        {
            try
            {
                return Read(readPath, name);
            }
            catch (Exception ex)
            {
                logger.Error("Failed to read {0}\\{1}: {2}", readPath, name, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Checks a value, not a key: true only when the named value under readPath exists and
        /// reads without error.
        /// </summary>
        public bool IsKeyExisted(string valueName)
        {
            return GetValue(valueName) != null;
        }

        public bool SetValue(string name, string value)
        {
            try
            {
                Write(writePath, name, value);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("Failed to write {0}\\{1}: {2}", writePath, name, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the value named by the last part of the path from the key the rest names; null when missing or unreadable.
        /// </summary>
        public static string GetValueByFullPath(string fullPathWithValueName)
        {
            try
            {
                // SOFTWARE\Torritix\App\Version splits into key SOFTWARE\Torritix\App and value
                // Version; with no backslash split is -1, Substring throws, and the catch returns
                // null.
                int split = fullPathWithValueName.LastIndexOf('\\');
                return Read(fullPathWithValueName.Substring(0, split), fullPathWithValueName.Substring(split + 1));
            }
            catch
            {
                return null;
            }
        }

        public static bool SetValueByFullPath(string keyPath, string name, string value)
        {
            try
            {
                Write(keyPath, name, value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static string Read(string keyPath, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                // A missing key or value gives null through the null-conditionals; a DWORD of 1
                // comes back as "1".
                return key?.GetValue(name)?.ToString();
            }
        }

        private static void Write(string keyPath, string name, string value)
        {
            // CreateSubKey opens the key for writing and creates any missing part of the path; a
            // string value is stored as REG_SZ.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}
