/*
 * Storage media kinds; Others and Type_SSD take the implicit values 1 and 2.
 */
namespace Torritix.Tribbles.Plugins.SystemInfo
{
    public enum MediaType
    {
        Unspecified = 0,
        Others,
        Type_SSD,
        HDD = 3,
        SSD = 4,
        USB = 10
    }
}
