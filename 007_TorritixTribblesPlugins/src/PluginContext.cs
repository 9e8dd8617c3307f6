/*
 * Lazily builds one shared SystemInfoStorage on the file sysinfo.dat under the plugin's
 * AppDataRoot, then returns that same object on every later call.
 */
using Torritix.Tribbles.Plugins.SystemInfo;
using Torritix.Tribbles.Plugins.SystemInfo.Repository.Storage;
using System.IO;

namespace Torritix.Tribbles.Plugins
{
    internal static class PluginContext
    {
        public static readonly string pluginCacheName = "sysinfo.dat";
		
        private static SystemInfoStorage systemInfoStorageInstance = null;

        public static SystemInfoStorage GetStorageInstance()
        {
            if (systemInfoStorageInstance == null)
            {
                // Relies on Plugin.Instance, which the Plugin constructor assigns, so this must
                // not run before the plugin exists.
                systemInfoStorageInstance = new SystemInfoStorage(Path.Combine(Plugin.Instance.AppDataRoot, pluginCacheName));
            }

            return systemInfoStorageInstance;
        }
    }
}
