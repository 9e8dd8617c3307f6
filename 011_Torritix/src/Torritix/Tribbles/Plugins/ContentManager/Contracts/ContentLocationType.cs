/*
 * Two values telling local content locations apart from remote ones.
 */
namespace Torritix.Tribbles.Plugins.ContentManager.Contracts
{
    public enum ContentLocationType
    {
        //本地位置
        Local,
        //远端位置
        Remote
    }
}
