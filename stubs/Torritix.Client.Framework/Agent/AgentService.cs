/*
 * Stand-in for the maker's agent framework (Torritix.Client.Framework.Agent): AgentService, the
 * Windows-service base that hosts the agent. On start it loads the assemblies matching
 * AgentConfig.PluginWildcards from the folder of the service's own exe, finds their [PluginInfo]
 * classes, orders them so that every [PluginRequires] plugin (Id, minimum version) comes first,
 * constructs each with the agent as its IAgent and starts it. On stop it raises the agent's
 * shutdown event and stops the plugins in reverse order. All plugins share one AppDomain, since
 * they call each other's static classes.
 *
 * Not done here: the maker's agent checks the Authenticode signer of each plugin assembly against
 * AgentConfig.ValidCertificateHashes. These builds are unsigned and Mono has no Authenticode, so
 * there is nothing to check; every assembly matching the wildcards is loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using Torritix.Client.Framework.Common;

namespace Torritix.Client.Framework.Agent
{
    public class AgentService : ServiceBase, IAgent
    {
        private const string ShutdownEventId = "{C6A8D545-C650-4833-AEE1-354CD8F89116}";

        private readonly AgentConfig config;
        private readonly LogFile logFile;
        private readonly Log log;
        private readonly object syncRoot = new object();
        private readonly Dictionary<string, EventHandler<EventManagerArgs>> events =
            new Dictionary<string, EventHandler<EventManagerArgs>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IAgentPlugin> running = new List<IAgentPlugin>();

        public AgentService(AgentConfig config)
        {
            this.config = config;
            ServiceName = config.ServiceName;
            CanShutdown = true;
            CanHandlePowerEvent = true;
            logFile = new LogFile(config.LogPrefixName, config.ProductName, null, null);
            log = CreateLog("Agent");
        }

        public string ProductVersion => config.ProductVersion;

        public Log CreateLog(string name)
        {
            return new Log(name, logFile, FrameworkPaths.RegistryRoot + "\\" + config.ProductName);
        }

        public void RegisterForEvent(string eventId, EventHandler<EventManagerArgs> handler)
        {
            lock (events)
            {
                events.TryGetValue(eventId, out EventHandler<EventManagerArgs> handlers);
                events[eventId] = handlers + handler;
            }
        }

        protected override void OnStart(string[] args)
        {
            lock (syncRoot)
            {
                log.Info($"Starting agent {ServiceName} {ProductVersion}.");
                // Mono's WCF blocks a pool thread in each capability's accept and in each open session: with the pool's
                // default minimum (one a core) a new client waited, often for minutes, until the pool grew.
                System.Threading.ThreadPool.SetMinThreads(100, 100);
                foreach (IAgentPlugin plugin in CreatePlugins(LoadPluginTypes()))
                {
                    string name = plugin.GetType().FullName;
                    try
                    {
                        plugin.OnStartPlugin();
                        running.Add(plugin);
                        log.Info($"Started plugin {name}.");
                    }
                    catch (Exception ex)
                    {
                        log.Error($"Plugin {name} failed to start: {ex}");
                    }
                }
                log.Info($"Agent started with {running.Count} plugin(s).");
            }
        }

        protected override void OnStop()
        {
            lock (syncRoot)
            {
                log.Info($"Stopping agent {ServiceName}.");
                RaiseEvent(ShutdownEventId);
                for (int i = running.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        running[i].OnStopPlugin();
                        log.Info($"Stopped plugin {running[i].GetType().FullName}.");
                    }
                    catch (Exception ex)
                    {
                        log.Error($"Plugin {running[i].GetType().FullName} failed to stop: {ex}");
                    }
                }
                running.Clear();
            }
        }

        private void RaiseEvent(string eventId)
        {
            EventHandler<EventManagerArgs> handlers;
            lock (events)
            {
                events.TryGetValue(eventId, out handlers);
            }
            foreach (EventHandler<EventManagerArgs> handler in handlers?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    handler(this, new EventManagerArgs(eventId));
                }
                catch (Exception ex)
                {
                    log.Error($"Handler of event {eventId} failed: {ex}");
                }
            }
        }

        /// <summary>The [PluginInfo] classes of the assemblies beside the service's exe.</summary>
        private List<Type> LoadPluginTypes()
        {
            // The folder of the derived service's own exe: under Mono the process's main module is
            // the mono binary, and under mono-service the entry assembly is mono-service.exe.
            string folder = Path.GetDirectoryName(GetType().Assembly.Location);
            var types = new List<Type>();
            var paths = (config.PluginWildcards ?? new string[0])
                .SelectMany(pattern => Directory.GetFiles(folder, pattern))
                .Distinct(StringComparer.OrdinalIgnoreCase);
            foreach (string path in paths)
            {
                Type[] found;
                try
                {
                    found = Assembly.LoadFrom(path).GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    log.Warning($"Some types of {path} did not load: {ex.LoaderExceptions.FirstOrDefault()?.Message}");
                    found = ex.Types.Where(t => t != null).ToArray();
                }
                catch (Exception ex)
                {
                    log.Error($"Could not load {path}: {ex.Message}");
                    continue;
                }
                foreach (Type type in found.Where(t => !t.IsAbstract && typeof(IAgentPlugin).IsAssignableFrom(t)
                    && t.GetCustomAttribute<PluginInfoAttribute>() != null))
                {
                    log.Info($"Found plugin {type.FullName} in {Path.GetFileName(path)}.");
                    types.Add(type);
                }
            }
            return types;
        }

        /// <summary>
        /// Constructs the plugins, each after the plugins it requires. A plugin whose requirement is
        /// missing, too old, failed or circular is left out.
        /// </summary>
        private List<IAgentPlugin> CreatePlugins(List<Type> types)
        {
            var created = new List<IAgentPlugin>();
            var done = new Dictionary<string, Version>(StringComparer.OrdinalIgnoreCase);
            var pending = types.ToList();
            bool progress = true;
            while (pending.Count > 0 && progress)
            {
                progress = false;
                foreach (Type type in pending.ToList())
                {
                    var requires = type.GetCustomAttributes<PluginRequiresAttribute>();
                    if (!requires.All(r => done.TryGetValue(NormalizeId(r.Id), out Version v) && v >= ParseVersion(r.Version)))
                    {
                        continue;
                    }
                    pending.Remove(type);
                    progress = true;
                    PluginInfoAttribute info = type.GetCustomAttribute<PluginInfoAttribute>();
                    try
                    {
                        var plugin = (IAgentPlugin)Activator.CreateInstance(type,
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this }, null);
                        created.Add(plugin);
                        done[NormalizeId(info.Id)] = ParseVersion(info.Version);
                        log.Info($"Loaded plugin {info.Name} {info.Version} {info.Id}.");
                    }
                    catch (Exception ex)
                    {
                        log.Error($"Plugin {info.Name} could not be created: {(ex as TargetInvocationException)?.InnerException ?? ex}");
                    }
                }
            }
            foreach (Type type in pending)
            {
                string missing = string.Join(", ", type.GetCustomAttributes<PluginRequiresAttribute>().Select(r => r.Id + " >= " + r.Version));
                log.Error($"Plugin {type.FullName} is not loaded: its required plugins ({missing}) are not available.");
            }
            return created;
        }

        private static string NormalizeId(string id)
        {
            return Guid.TryParse(id, out Guid guid) ? guid.ToString("B") : id ?? string.Empty;
        }

        private static Version ParseVersion(string version)
        {
            return Version.TryParse(version, out Version parsed) ? parsed : new Version(0, 0);
        }
    }
}
