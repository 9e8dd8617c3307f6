/*
 * Enumerates storage bus types with explicit integer codes, and device form factors.
 */
namespace Torritix.Tribbles.Plugins.SystemInfo
{
    public enum BusType : int
    {
        unknown = 0,
        SCSI = 1,
        ATAPI = 2,
        ATA = 3,
        IEEE1394 = 4,
        SSA = 5,
        FibreChannel = 6,
        USB = 7,
        RAID = 8,
        iSCSI = 9,
        SAS = 10,
        SATA = 11,
        SD = 12,
        MMC = 13,
        SystemReserved = 14,
        FileBackedVirtual = 15,
        StorageSpaces = 16,
        NVME = 17,
        MicrosoftReserved = 18,
        /// <summary>
        /// Without an explicit value, SSD takes 19, one past MicrosoftReserved.
        /// </summary>
        SSD
    }
    public enum FormFactor
    {
        /// <summary>
        /// Error is 0, so an unset FormFactor reads as Error.
        /// </summary>
        Error,
        Desktop,
        Laptop,
        Tablet,
        NoteBook,
        Convertible
    }
}
