/*
 * Reports whether the content server is down for maintenance.
 */
namespace Torritix.Tribbles.ContentUpdate.Common
{
    public interface IContentServerStatus
    {
        bool IsUnderMaintenance { get; }
    }
}
