using System.Collections.Generic;
using System.Xml.Serialization;

namespace Torritix.Tribbles.ContentUpdate.Manifest
{
    /// <summary>
    /// A content package. In the top-level manifest its Path is the location of the package's content manifest; a
    /// content manifest is itself a package whose Path is the zip archive to download and whose entities are the
    /// package's files. OS and Language say which machines the package is for.
    /// </summary>
    [XmlRoot("ContentPackage")]
    public class ContentPackage : ContentEntity
    {
        [XmlAttribute]
        public SupportedOS OS { get; set; }

        [XmlAttribute]
        public SupportedLanguage Language { get; set; }

        [XmlArray("Entities")]
        [XmlArrayItem("Entity")]
        public List<ContentEntity> PackageEntities { get; set; } = new List<ContentEntity>();

        public bool IsNewer(ContentPackage other)
        {
            return other != null && other.LastModifiedTime > LastModifiedTime;
        }

        public override bool Equals(object obj)
        {
            return obj is ContentPackage && base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
