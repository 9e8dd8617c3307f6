/*
 * Stand-in for the maker's agent framework (Torritix.Client.Framework.Plugin): LANLARELBasePlugin,
 * the base class of the agent's plugins. It gives a plugin its log, its data folder and registry
 * key, a file store for its own data, and stands up its WCF capabilities at
 * net.pipe://localhost/<ServiceName>/<Name>/<contract> (carried as Security/PipeLoopback.cs says).
 * The agent starts it through OnStartPlugin (→ OnStarting) and stops it through OnStopPlugin
 * (→ OnStoping, then its capabilities are closed).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Security;
using Torritix.Tribbles.Common.Logging;

namespace Torritix.Client.Framework.Plugin
{
    public abstract class LANLARELBasePlugin : IAgentPlugin, IFrameworkPlugin
    {
        private readonly IAgent agent;
        private readonly List<ServiceHost> hosts = new List<ServiceHost>();
        private ILog log;

        protected LANLARELBasePlugin(IAgent agent)
        {
            this.agent = agent;
        }

        public abstract string Description { get; }
        public abstract string Id { get; }
        public abstract string Name { get; }
        public abstract string FullVersion { get; }

        protected abstract bool IsTelemetryDisabled { get; }

        /// <summary>The agent's log named after the plugin.</summary>
        public ILog Log => log ?? (log = new DcfLogger(agent.CreateLog(Name)));

        public string ServiceName => agent.ServiceName;

        public string CompanyName => FrameworkPaths.CompanyName;

        public string AppVersion => agent.ProductVersion;

        /// <summary>The plugin's own writable folder, &lt;data root&gt;\&lt;ServiceName&gt;\&lt;Name&gt;, created on first use.</summary>
        public string AppDataRoot
        {
            get
            {
                string folder = Path.Combine(FrameworkPaths.DataRoot, ServiceName, Name);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>The plugin's HKLM subkey, Software\Torritix\&lt;ServiceName&gt;\&lt;Name&gt;.</summary>
        protected string PluginRegPath => $"{FrameworkPaths.RegistryRoot}\\{ServiceName}\\{Name}";

        public string PolicyId => string.Empty;

        public AgentPluginInfo GetAgentPluginInfo()
        {
            return new AgentPluginInfo
            {
                PluginName = Name,
                PluginGuid = new Guid(Id),
                PluginVersion = FullVersion,
                PluginDescription = Description,
                PluginEnabled = true
            };
        }

        public void OnStartPlugin()
        {
            OnStarting();
        }

        public void OnStopPlugin()
        {
            try
            {
                OnStoping();
            }
            finally
            {
                lock (hosts)
                {
                    foreach (ServiceHost host in hosts)
                    {
                        try
                        {
                            host.Close();
                        }
                        catch (Exception)
                        {
                            host.Abort();
                        }
                    }
                    hosts.Clear();
                }
            }
        }

        public void OnSetPolicies(string policies)
        {
        }

        protected abstract void OnStarting();

        protected virtual void OnStoping()
        {
        }

        public T LoadDataFromFile<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        }

        public void SaveDataToFile<T>(T data, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (FileStream stream = File.Create(path))
            {
                new DataContractSerializer(typeof(T)).WriteObject(stream, data);
            }
        }

        /// <summary>
        /// Opens a host of serviceType for contractType at
        /// net.pipe://localhost/&lt;servicePath ?? ServiceName/Name&gt;/&lt;contract name&gt;; null when it cannot.
        /// </summary>
        protected ServiceHost StandupServiceHost(Type serviceType, Type contractType, string servicePath = null)
        {
            string address = $"net.pipe://localhost/{servicePath ?? ServiceName + "/" + Name}/{contractType.Name}";
            ServiceHost host = null;
            try
            {
                host = new ServiceHost(serviceType);
                // Clients keep their sessions open (net.pipe's habit); Mono's default of 10 sessions a host would stall the 11th.
                host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = int.MaxValue, MaxConcurrentCalls = int.MaxValue, MaxConcurrentInstances = int.MaxValue });
                Uri loopback = PipeLoopback.ToLoopback(address);
                ServiceEndpoint endpoint = host.AddServiceEndpoint(contractType, PipeLoopback.CreateBinding(), loopback);
                PipeLoopback.PrepareContract(endpoint.Contract);
                host.Open();
                lock (hosts)
                {
                    hosts.Add(host);
                }
                Log.Info("Serving {0} at {1} ({2}).", contractType.Name, address, loopback);
                return host;
            }
            catch (Exception ex)
            {
                Log.Error("Could not serve {0} at {1}: {2}", contractType.Name, address, ex);
                host?.Abort();
                return null;
            }
        }
    }
}
