/*
 * Stand-in for the maker's agent framework (Torritix.Client.Framework.Agent): what the agent and
 * its plugins see of each other. IAgent is handed to every plugin's constructor; IAgentPlugin is
 * how the agent starts and stops a plugin; AgentConfig is what the host service (014) gives the agent.
 */
using System;
using Torritix.Client.Framework.Common;

namespace Torritix.Client.Framework.Agent
{
    public interface IAgent
    {
        string ServiceName { get; }
        string ProductVersion { get; }
        Log CreateLog(string name);
        void RegisterForEvent(string eventId, EventHandler<EventManagerArgs> handler);
    }

    public interface IAgentPlugin
    {
        string PolicyId { get; }
        AgentPluginInfo GetAgentPluginInfo();
        void OnStartPlugin();
        void OnStopPlugin();
        void OnSetPolicies(string policies);
    }

    /// <summary>Marks a plugin of the framework itself (no members).</summary>
    public interface IFrameworkPlugin
    {
    }

    public class AgentPluginInfo
    {
        public string PluginName { get; set; }
        public Guid PluginGuid { get; set; }
        public string PluginVersion { get; set; }
        public string PluginDescription { get; set; }
        public bool PluginEnabled { get; set; }
    }

    public class EventManagerArgs : EventArgs
    {
        public EventManagerArgs(string eventId)
        {
            EventId = eventId;
        }

        public string EventId { get; }
    }

    public class AgentConfig
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string ServiceName { get; set; }
        public string LogPrefixName { get; set; }
        /// <summary>SHA-1 thumbprints of the signers whose plugins may load (not checked here, see AgentService).</summary>
        public byte[][] ValidCertificateHashes { get; set; }
        public string[] PluginWildcards { get; set; }
    }
}
