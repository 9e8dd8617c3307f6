using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Torritix.Tribbles.ContentUpdate.Manifest
{
    /// <summary>
    /// The top-level manifest of the content server: every package with the location of its content manifest.
    /// </summary>
    [XmlRoot("PackageManifest")]
    public class PackageManifest
    {
        [XmlAttribute]
        public DateTime LastModifiedTime { get; set; }

        [XmlArray("Packages")]
        [XmlArrayItem("Package")]
        public List<ContentPackage> Packages { get; set; } = new List<ContentPackage>();

        /// <summary>Whether the other manifest was modified later than this one.</summary>
        public bool IsNewer(PackageManifest other)
        {
            return other != null && other.LastModifiedTime > LastModifiedTime;
        }

        public IEnumerable<ContentPackage> GetReleventPackages(SupportedOS os, SupportedLanguage language)
        {
            return Packages.Where(package => package.OS == os && package.Language == language);
        }
    }
}
