using System;
using System.IO;
using Torritix.Tribbles.Plugins.ContentUpdate.Properties;

namespace Torritix.Tribbles.ContentUpdate.Common
{
    /// <summary>
    /// Where content lives. On the content server (Settings.ContentServerUri): the top-level manifest at its base,
    /// and every content manifest, package archive and file at its manifest Path below it. Locally (ProgramData\
    /// Torritix\Torritix Help &amp; Support): the content repository that ContentManager reads (ContentRepo, holding
    /// the installed top-level manifest and each package's content manifest at its Path) and the Downloads folder
    /// beside it, where a run's downloads keep the same relative paths.
    /// </summary>
    internal static class Constants
    {
        private const string TempFileSuffix = ".bak";
        private const string DownloadedPackageManifestName = "PackageManifest.xml";

        private static string AppDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "Torritix Help & Support"); }
        }

        internal static Uri AkamaiRepoUri
        {
            get
            {
                var uri = Settings.Default.ContentServerUri;
                return new Uri(uri.EndsWith("/") ? uri : uri + "/");
            }
        }

        internal static string PackageManifestFileName
        {
            get { return Resources.PackageManifest; }
        }

        internal static Uri PackageManifestUri
        {
            get { return GetAkamaiFullPath(PackageManifestFileName); }
        }

        internal static string ContentRepoRootPath
        {
            get { return Path.Combine(AppDataPath, "ContentRepo"); }
        }

        /// <summary>The installed top-level manifest.</summary>
        internal static string PackageManifestPath
        {
            get { return Path.Combine(ContentRepoRootPath, PackageManifestFileName); }
        }

        internal static Uri GetAkamaiFullPath(string relativePath)
        {
            return new Uri(AkamaiRepoUri, relativePath.Replace('\\', '/').TrimStart('/'));
        }

        /// <summary>The download folder, or the place of a relative path (a manifest Path or a file name) in it.</summary>
        internal static string GetDownloadFolderPath(string relativePath)
        {
            var folder = Path.Combine(AppDataPath, "Downloads");
            return relativePath == null ? folder : Path.Combine(folder, ToLocal(relativePath));
        }

        /// <summary>The place of a relative path in the content repository (repoRoot, or the default one).</summary>
        internal static string GetLocalContentRepoPath(string relativePath, string repoRoot = null)
        {
            return Path.Combine(repoRoot ?? ContentRepoRootPath, ToLocal(relativePath));
        }

        /// <summary>The path of a package's entity inside the package's archive: relative to the archive's folder.</summary>
        internal static string GetPackageRelativePath(string packagePath, string entityPath)
        {
            var packageFolder = Path.GetDirectoryName(ToLocal(packagePath));
            return ToLocal(entityPath).Substring(packageFolder.Length).TrimStart(Path.DirectorySeparatorChar);
        }

        /// <summary>Where a downloaded manifest is installed in the content repository.</summary>
        internal static string ConvertToRepoPath(string downloadedPath)
        {
            var relativePath = downloadedPath.Substring(GetDownloadFolderPath(null).Length);
            return relativePath.Trim(Path.DirectorySeparatorChar) == DownloadedPackageManifestName ? PackageManifestPath : GetLocalContentRepoPath(relativePath);
        }

        internal static string GetTempFileName(string fileName)
        {
            return fileName + TempFileSuffix;
        }

        internal static bool IsTempFileName(string fileName)
        {
            return fileName.EndsWith(TempFileSuffix, StringComparison.OrdinalIgnoreCase);
        }

        internal static string GetNormalFileNameBack(string fileName)
        {
            return fileName.Substring(0, fileName.Length - TempFileSuffix.Length);
        }

        private static string ToLocal(string relativePath)
        {
            return relativePath.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
        }
    }
}
