using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MDLC.Tools.XmlSigning.Verify;
using Torritix.Tribbles.ContentUpdate.Manifest;

namespace Torritix.Tribbles.ContentUpdate.Common
{
    /// <summary>
    /// Loads the signed manifests (XML of PackageManifest and ContentPackage, with an enveloped signature) and checks
    /// installed content against them.
    /// </summary>
    public class ManifestHelper
    {
        /// <summary>Loads a top-level manifest; throws InvalidSignatureException when verify is asked and the signature fails.</summary>
        public PackageManifest LoadPackageManifest(string path, bool verify)
        {
            return Load<PackageManifest>(path, verify);
        }

        /// <summary>Loads a content manifest; null when the path is empty or the file is missing, corrupt or wrongly signed.</summary>
        public ContentPackage LoadContentManifest(string path, bool verify)
        {
            try
            {
                return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : Load<ContentPackage>(path, verify);
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Warning("Failed to load the content manifest {0}:{1}", path, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The installed content manifest of the package that holds the given file of the content repository, found
        /// through the installed top-level manifest; null when there is none. A top-level manifest whose signature
        /// fails counts as tampering.
        /// </summary>
        public ContentPackage LoadContentManifestByCategoryFile(string categoryFilePath)
        {
            PackageManifest installed;
            try
            {
                installed = File.Exists(Constants.PackageManifestPath) ? LoadPackageManifest(Constants.PackageManifestPath, true) : null;
            }
            catch (InvalidSignatureException)
            {
                new ContentFlushProvider().IsTamperingDetected = true;
                return null;
            }
            var target = Path.GetFullPath(categoryFilePath);
            return installed?.Packages
                .Select(package => LoadContentManifest(Constants.GetLocalContentRepoPath(package.Path), true))
                .FirstOrDefault(manifest => manifest != null && manifest.PackageEntities.Any(entity => Path.GetFullPath(Constants.GetLocalContentRepoPath(entity.Path)) == target));
        }

        /// <summary>
        /// Whether every file of the package is in the repository (repoRoot, or the default one when empty) with the
        /// checksum its manifest gives; when not, the tampering flag is set so that the next update check installs the
        /// content again.
        /// </summary>
        public static bool IntegrityCheck(ContentPackage package, string repoRoot)
        {
            if (package == null)
            {
                return true;
            }
            var tampered = package.PackageEntities.FirstOrDefault(entity =>
            {
                var path = Constants.GetLocalContentRepoPath(entity.Path, string.IsNullOrEmpty(repoRoot) ? null : repoRoot);
                return !File.Exists(path) || !entity.Checksum.Equals(PluginUtils.GetHashFromFile(path));
            });
            if (tampered != null)
            {
                PluginContext.Logger.Warning("The content file {0} is missing or modified.", tampered.Path);
                new ContentFlushProvider().IsTamperingDetected = true;
            }
            return tampered == null;
        }

        private static T Load<T>(string path, bool verify)
        {
            if (verify && !Verifier.VerifyFile(path))
            {
                throw new InvalidSignatureException(path);
            }
            using (var stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
