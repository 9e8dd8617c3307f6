/*
 * Describes one physical drive. It keeps MediaType and BusType as typed values and offers their
 * ToString text through read-only name properties, which always follow the current values.
 */
namespace Torritix.Tribbles.Plugins.SystemInfo
{
    public class PhysicalDriveInfo
    {
        public MediaType MediaType { get; set; }
        public BusType BusType { get; set; }
        public string MediaTypeName
        {
            get
            {
                return MediaType.ToString();
            }
        }
        public string BusTypeName
        {
            get
            {
                return BusType.ToString();
            }
        }

        public string SerialNumber { get; set; }
        public long SpindleSpeed { get; set; }
    }
}
