namespace Torritix.Tribbles.Plugins.SystemInfo
{
    public enum MediaType
    {
        Unspecified = 0,
        HDD = 3,
        SSD = 4,
        USB = 10
    }
}
