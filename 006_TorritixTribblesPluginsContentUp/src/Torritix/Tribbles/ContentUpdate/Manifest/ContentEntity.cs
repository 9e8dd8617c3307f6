using System;
using System.Xml.Serialization;

namespace Torritix.Tribbles.ContentUpdate.Manifest
{
    /// <summary>
    /// One file of the content server: its path relative to the server's base (also its place in the local
    /// repository), its SHA-256 (uppercase hex), size and last write time (UTC). Entities are the same entity when
    /// their paths are the same.
    /// </summary>
    public class ContentEntity
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute]
        public string Path { get; set; }

        [XmlAttribute]
        public string Checksum { get; set; }

        [XmlAttribute]
        public long Size { get; set; }

        [XmlAttribute]
        public DateTime LastModifiedTime { get; set; }

        public bool IsSameChecksum(ContentEntity other)
        {
            return other != null && string.Equals(Checksum, other.Checksum, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ContentEntity;
            return other != null && string.Equals(Normalize(Path), Normalize(other.Path), StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (Normalize(Path) ?? string.Empty).ToUpperInvariant().GetHashCode();
        }

        private static string Normalize(string path)
        {
            return path == null ? null : path.Replace('\\', '/');
        }
    }
}
