/*
 * Stand-in for the maker's agent framework: the namespace Torritix.Client.Framework.Tasks. The
 * LANLAREL SDK (010 SystemInfoService.cs) imports it and uses nothing from it. A namespace is seen
 * by another assembly only through a type in it, hence the empty internal class.
 */
namespace Torritix.Client.Framework.Tasks
{
    internal static class NamespaceAnchor
    {
    }
}
