/*
 * Static helpers for content updates. They build ContentEntity records from files (relative path,
 * SHA-256 hex checksum, size, UTC write time), find which entities of a new package differ from an
 * old one, download manifests into the download folder, zip and unzip packages, store check and
 * stop times as tick strings in the configuration store, and reject repository paths that contain
 * parent-directory segments. The download and delete helpers log failures and return an empty
 * string or false. The hash, zip and unzip helpers let exceptions escape.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using Torritix.Tribbles.Common;
using System.Linq;
using System.Collections.Generic;
using Torritix.Tribbles.ContentUpdate.Manifest;

namespace Torritix.Tribbles.ContentUpdate.Common
{
    public static class PluginUtils
    {
        /// <summary>
        /// The relative path "\\data\\a.txt" gives Name "a" and Description "-data-a-txt", because
        /// dots and backslashes both become hyphens.
        /// </summary>
        private static ContentEntity CreateFileEntity(string filePath, string repoBase)
        {
            string relativePath = GetRelativePath(filePath, repoBase);
            FileInfo fileInfo = new FileInfo(filePath);

            return new ContentEntity
            {
                Name = Path.GetFileNameWithoutExtension(filePath),
                Description = relativePath.Replace(".", "-").Replace("\\", "-"),
                Path = relativePath,
                Checksum = GetHashFromFile(filePath),
                Size = fileInfo.Length,
                LastModifiedTime = fileInfo.LastWriteTimeUtc
            };
        }

        /// <summary>
        /// Cuts by length only, so fullPath must begin with basePath. "C:\\repo\\x\\f.txt" against
        /// "C:\\repo" gives "\\x\\f.txt", keeping the leading separator. A base longer than the
        /// full path makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        internal static string GetRelativePath(string fullPath, string basePath)
        {
            // Should not use Path object implementation which will impose some special logic on the pathes
            return fullPath.Substring(basePath.Length);
        }

        /// <summary>
        /// With no old package, every new entity is returned. Otherwise a new entity is returned
        /// when no old entity Equals it or when the matching one has a different checksum. Entities
        /// that exist only in the old package are never reported.
        /// </summary>
        public static IEnumerable<ContentEntity> ObtainNewContentEntities(ContentPackage newPackage, ContentPackage oldPackage)
        {
            List<ContentEntity> diffContents = new List<ContentEntity>();

            if (oldPackage == null)
            {
                diffContents.AddRange(newPackage.PackageEntities);
                return diffContents;
            }

            foreach (var newContent in newPackage.PackageEntities)
            {
                // A linear scan of the old package for each new entity, with a match decided by
                // ContentEntity.Equals.
                var oldContent = oldPackage.PackageEntities.FirstOrDefault(content => content.Equals(newContent));
                if (oldContent == null || !oldContent.IsSameChecksum(newContent))
                {
                    diffContents.Add(newContent);
                }
            }
                        
            return diffContents;
        }

        /// <summary>
        /// Returns true when the file was deleted or was not there. It returns false only when an
        /// exception was logged.
        /// </summary>
        public static bool DeletePackageManifest()
        {
            string localFilepath = Constants.PackageManifestPath;

            try
            {
                if (File.Exists(localFilepath))
                {
                    File.Delete(localFilepath);
                }

                return true;
            }
            catch (Exception exp)
            {
                PluginContext.Logger.Error(exp.Message);
                return false;
            }
        }

        /// Download the file from akmai server and save to the local file system
        public static string DownloadPackageManifest()
        {
            // The manifest always lands under the fixed name PackageManifest.xml in the download
            // folder. An empty return value means the download failed.
            string localFilepath = Path.Combine(Constants.GetDownloadFolderPath(null), "PackageManifest.xml");

            try
            {
                // Delete old files
                if (File.Exists(localFilepath))
                {
                    // The earlier manifest is removed even if the new download then fails.
                    File.Delete(localFilepath);
                }

                if (!Directory.Exists(Constants.GetDownloadFolderPath(null)))
                {
                    Directory.CreateDirectory(Constants.GetDownloadFolderPath(null));
                }

                using (WebClient wc = new WebClient())
                {
                    wc.DownloadFile(Constants.PackageManifestUri, localFilepath);
                }
            }
            catch (Exception exp)
            {
                PluginContext.Logger.Error(exp.Message);
                return String.Empty;
            }

            return localFilepath;
        }

        public static string DownloadContentManifest(string relativePath)
        {
            // The same relative path names both the local file under the download folder and the
            // remote source URL.
            string localFilepath = Constants.GetDownloadFolderPath(relativePath);

            try
            {
                // Delete old files
                if (File.Exists(localFilepath))
                {
                    File.Delete(localFilepath);
                }

                if (!Directory.Exists(Path.GetDirectoryName(localFilepath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(localFilepath));
                }

                using (WebClient wc = new WebClient())
                {
                    wc.DownloadFile(Constants.GetAkamaiFullPath(relativePath), localFilepath);
                }
            }
            catch (Exception exp)
            {
                PluginContext.Logger.Error(exp.Message);
                return String.Empty;
            }

            return localFilepath;
        }

        /// <summary>
        /// Streams the file through SHA-256. BitConverter gives "AB-CD-…" and removing the hyphens
        /// leaves 64 uppercase hex characters. Any failure is rethrown as a plain Exception that
        /// carries only the message text, not the original exception.
        /// </summary>
        public static string GetHashFromFile(string fileName)
        {
            FileStream fs = null;

            try
            {
                fs = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read);

                using (SHA256 sha256 = new SHA256CryptoServiceProvider())
                {
                    byte[] fileHash = sha256.ComputeHash(fs);

                    return BitConverter.ToString(fileHash).Replace("-", String.Empty);
                }
            }
            catch (Exception exp)
            {
                throw new Exception("Get Hash code failed, reason:" + exp.Message);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
        }

        public static bool IsZipArchive(string package)
        {
            string extName = Path.GetExtension(package);

            if (String.IsNullOrEmpty(extName))
            {
                return false;
            }

            // The comparison ignores case: "pkg.Zip" is true, while "pkg" and "pkg.zip.bak" are
            // false.
            return extName.ToUpperInvariant().Equals(".ZIP");
        }

        public static bool ZipPackage(string package, string destination)
        {
            if (File.Exists(destination))
            {
                // File.Copy without overwrite throws if the destination exists, so the old archive
                // is removed first.
                File.Delete(destination);
            }

            string tmpfile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            // The archive is built in a randomly named temp file, then copied to the destination
            // and deleted. Failures throw rather than return false.
            ZipFile.CreateFromDirectory(package, tmpfile);

            File.Copy(tmpfile, destination);
            File.Delete(tmpfile);

            if (File.Exists(destination))
            {
                return true;
            }

            return false;
        }

        public static bool UnzipPackage(string archive, string destinationDir)
        {
            if (!Directory.Exists(destinationDir))
            {
                Directory.CreateDirectory(destinationDir);
            }

            // ExtractToDirectory throws if an entry's target file already exists, so the method
            // either returns true or throws.
            ZipFile.ExtractToDirectory(archive, destinationDir);

            return true;
        }

        /// <summary>
        /// Walks every subdirectory. Exclusions match the exact file name only, and entity paths
        /// are relative to baseFolder, not to folder. A missing folder leaves the list unchanged.
        /// </summary>
        public static void ScanFolder(string baseFolder, string folder, IList<ContentEntity> fileList, String[] excludedList)
        {
            if (Directory.Exists(folder))
            {
                foreach (var filename in Directory.EnumerateFiles(folder, "*.*", SearchOption.AllDirectories))
                {
                    String fileBase = Path.GetFileName(filename);
                    if (!excludedList.Contains(fileBase))
                    {
                        fileList.Add(CreateFileEntity(filename, baseFolder));
                    }
                }                    
            }
        }

        public static string GetPackageZipArchive(string packageFolder, string baseFolder)
        {
            string relativePath = GetRelativePath(packageFolder, baseFolder);

            // With packageFolder "C:\\base\\pkg\\v1" and base "C:\\base", the relative path
            // "\\pkg\\v1" becomes "-pkg-v1", giving "C:\\base\\pkg\\v1\\-pkg-v1.zip".
            // GetPackageManifest below builds the .xml name the same way.
            return Path.Combine(packageFolder, relativePath.Replace(Path.DirectorySeparatorChar, '-') + ".zip");
        }

        public static string GetPackageManifest(string packageFolder, string baseFolder)
        {
            string relativePath = GetRelativePath(packageFolder, baseFolder);

            return Path.Combine(packageFolder, relativePath.Replace(Path.DirectorySeparatorChar, '-') + ".xml");
        }

        public static string GetPackagesManifest(string baseFolder)
        {
            return Path.Combine(baseFolder, Constants.PackageManifestFileName);
        }

        public static string GetLanguage()
        {
            string language = string.Empty;

            Impersonator.RunImpersonated(() =>
            {
                // GetUserDefaultUILanguage returns a numeric language id, and CultureInfo turns it
                // into a name such as "en-US". This runs inside the impersonation delegate.
                CultureInfo culture = new CultureInfo(NativeMethods.GetUserDefaultUILanguage());
                language = culture.Name;
            });

            return language;
        }

        /// <summary>
        /// Get/Set Last ticks time at which the Content Update Service was stopped.
        /// </summary>
        public static long ServiceLastStoppedTicks
        {
            get
            {
                long lastStoppedTicks;
                long parsedServiceLastStoppedTicks = 0;

                // A missing, empty or non-numeric stored value reads as 0. The setter logs a
                // failed write instead of throwing.
                string valueInStoredString = ConfigurationMgr.GetValueByFullPath(PluginContext.PluginRegRoot + "\\LastServiceStoppedTime");
                if(!string.IsNullOrEmpty(valueInStoredString) && long.TryParse(valueInStoredString, out lastStoppedTicks))
                    parsedServiceLastStoppedTicks = lastStoppedTicks;

                return parsedServiceLastStoppedTicks;
            }
            set
            {
                if (!ConfigurationMgr.SetValueByFullPath(PluginContext.PluginRegRoot, "LastServiceStoppedTime", value.ToString()))
                {
                    PluginContext.Logger.Error("Failed to write the time at which the service was stopped to the registry.");
                }
            }
        }

        /// <summary>
        /// Get/Set Last ticks time at which the check for content update was over
        /// </summary>
        public static long ServiceCheckTimeTicks
        {
            get
            {
                long lastCheckTimeTicks;
                long parsedServiceCheckTimeTicks = 0;

                // A return of 0 here is what OnStarting treats as no previous check, and it then
                // stores the current ticks.
                string valueInStoredString = ConfigurationMgr.GetValueByFullPath(PluginContext.PluginRegRoot + "\\LastCheckTime");
                if(!string.IsNullOrEmpty(valueInStoredString) && long.TryParse(valueInStoredString, out lastCheckTimeTicks))
                    parsedServiceCheckTimeTicks = lastCheckTimeTicks;

                return parsedServiceCheckTimeTicks;
            }
            set
            {
                if (!ConfigurationMgr.SetValueByFullPath(PluginContext.PluginRegRoot, "LastCheckTime", value.ToString()))
                {
                    PluginContext.Logger.Error("Failed to write the time at which the check for the content update was over.");
                }
            }
        }

        /// <summary>
        /// Calculate elapsed time in seconds between 2 DateTime expressed in UTC ticks value as long.
        /// </summary>
        /// <param name="lastCheckTimeTicks">Past moment DateTime expressed in UTC ticks value as long.</param>
        /// <param name="asOfTimeTicks">Present moment DateTime expressed in UTC ticks value as long (as of now).</param>
        /// <returns>Elapsed time in seconds between 2 time.</returns>
        public static long CalculateElapsedTime(long lastCheckTimeTicks, long asOfTimeTicks)
        {
            const long hundredNanosecondsPerSecond = 10000000L;
            // A time of zero or less is a first check and gives 0. Otherwise ticks are divided by
            // 10,000,000 with truncation: a difference of 36,000,000,005 ticks gives 3600 seconds.
            // If asOfTimeTicks is earlier, the result is negative.
            if (lastCheckTimeTicks <= 0)
            {
                return 0; //First check
            }
            else
            {
                return (asOfTimeTicks - lastCheckTimeTicks) / hundredNanosecondsPerSecond;
            }
        }

        public static string ConvertUTCTimeString(string sourceString)
        {
            // to make formatted string recognized as UTC time
            return sourceString + "Z";
        }

        internal static void CheckValidationOfFilePath(string filePath)
        {
            // it is able to cover the possible formats, such as:
            // "..//" "../" "..\\" "..\"
            if ((filePath.Contains("..//")) ||
                (filePath.Contains("../")) ||
                (filePath.Contains("..\\")) || 
                (filePath.Contains("..\\\\")))
            {
                throw new System.UnauthorizedAccessException("The file path is invalid!");
            }
        }

        public static bool SettingManipulationCheck()
        {
            bool status = true;
            try
            {
                CheckValidationOfFilePath(Constants.AkamaiRepoUri.AbsoluteUri);
                CheckValidationOfFilePath(Constants.ContentRepoRootPath);
            }
            catch (System.UnauthorizedAccessException)
            {
                // Only the path rejection gives false. Any other exception, such as one thrown
                // while reading the Constants values, is logged as a warning and the check still
                // returns true.
                status = false;
            }
            catch (Exception exp)
            {
                PluginContext.Logger.Warning(exp);
            }

            return status;
        }
    }
}
