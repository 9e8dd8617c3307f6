/*
 * Stand-in for the maker's agent framework (Torritix.Client.Framework.Common): the attributes by
 * which the agent finds its plugin classes ([PluginInfo]) and orders them ([PluginRequires]: the Id
 * of another plugin that must start first, with the minimum version it must have).
 */
using System;

namespace Torritix.Client.Framework.Common
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PluginInfoAttribute : Attribute
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class PluginRequiresAttribute : Attribute
    {
        public string Id { get; set; }
        public string Version { get; set; }
    }
}
