/*
 * Stand-in for the Notification service of the "Torritix Foundation Services" agent (see Program.cs):
 * the INotificationOTBPushApi capability (010 Torritix/Foundation/Plugins/Notification) that the SDK's
 * OTBService calls, served at net.pipe://localhost/Torritix Foundation Services/Notification/INotificationOTBPushApi.
 * It keeps the OTB items each application pushes (in memory, while the agent runs), answers queries,
 * deletes on OTBChangeState(Deleted) (the only state the SDK sets), and calls back every client that
 * connected for that application when its items change (New, Delete) and when the agent stops.
 * Refusals reach the caller as FaultException<FaultInformation>, as the contract declares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin;
using Torritix.Foundation.Plugins.Notification;

namespace FoundationServices
{
    [PluginInfo(Name = "Notification", Version = "1.0.0", Id = "{bdcd6e0c-b0b0-41ca-acc3-9710ce0bd705}",
        Description = "Keeps the OTB notification items of client applications")]
    internal class NotificationPlugin : LANLARELBasePlugin
    {
        public NotificationPlugin(IAgent agent)
            : base(agent)
        {
        }

        public override string Description => "Keeps the OTB notification items of client applications";
        public override string Id => "{bdcd6e0c-b0b0-41ca-acc3-9710ce0bd705}";
        public override string Name => "Notification";
        public override string FullVersion => "1.0.0.0";
        protected override bool IsTelemetryDisabled => true;

        protected override void OnStarting()
        {
            ServiceHost host = StandupServiceHost(typeof(NotificationOTBPushApi), typeof(INotificationOTBPushApi));
            if (host != null)
            {
                foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
                {
                    dispatcher.ErrorHandlers.Add(new FaultAsReply());
                }
            }
        }

        protected override void OnStoping()
        {
            NotificationOTBPushApi.Shutdown();
        }
    }

    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class NotificationOTBPushApi : INotificationOTBPushApi
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, List<NotificationItem>> items = new Dictionary<string, List<NotificationItem>>();
        private static readonly Dictionary<string, List<INotificationEvent>> clients = new Dictionary<string, List<INotificationEvent>>();

        public void OTBPush(NotificationItem notification, string appId)
        {
            Require(appId, nameof(appId));
            if (notification == null)
            {
                throw Fault("InvalidArgument", "A notification item is required.");
            }
            if (string.IsNullOrEmpty(notification.Id))
            {
                notification.Id = Guid.NewGuid().ToString();
            }
            notification.ActionState = NotificationActionState.Active;
            lock (sync)
            {
                List<NotificationItem> list = Of(items, appId);
                list.RemoveAll(i => i.Id == notification.Id);
                list.Add(notification);
            }
            Notify(appId, NotificationChangeType.New, notification.Id);
        }

        public void OTBChangeState(string appId, string id, NotificationActionState state)
        {
            Require(appId, nameof(appId));
            Require(id, nameof(id));
            if (state != NotificationActionState.Deleted)
            {
                throw Fault("NotSupported", $"The state {state} is not supported.");
            }
            lock (sync)
            {
                if (Of(items, appId).RemoveAll(i => i.Id == id) == 0)
                {
                    throw Fault("NotFound", $"No notification {id} for {appId}.");
                }
            }
            Notify(appId, NotificationChangeType.Delete, id);
        }

        public List<NotificationItem> OTBQueryAllList(string appId)
        {
            Require(appId, nameof(appId));
            lock (sync)
            {
                return Of(items, appId).ToList();
            }
        }

        public void OTBConnect(string appId)
        {
            Require(appId, nameof(appId));
            var callback = OperationContext.Current.GetCallbackChannel<INotificationEvent>();
            lock (sync)
            {
                Of(clients, appId).Add(callback);
            }
        }

        public void OTBDisconnect(string appId)
        {
            Require(appId, nameof(appId));
            var callback = OperationContext.Current.GetCallbackChannel<INotificationEvent>();
            lock (sync)
            {
                Of(clients, appId).Remove(callback);
            }
        }

        /// <summary>Tells every connected client that the agent stops.</summary>
        internal static void Shutdown()
        {
            List<INotificationEvent> all;
            lock (sync)
            {
                all = clients.Values.SelectMany(c => c).ToList();
                clients.Clear();
            }
            foreach (INotificationEvent callback in all)
            {
                Call(callback, () => callback.OnShutdown());
            }
        }

        /// <summary>Calls back the clients of appId; a client that cannot be reached is dropped.</summary>
        private static void Notify(string appId, NotificationChangeType type, string id)
        {
            List<INotificationEvent> connected;
            lock (sync)
            {
                connected = Of(clients, appId).ToList();
            }
            foreach (INotificationEvent callback in connected)
            {
                if (!Call(callback, () => callback.OnNotificationChanged(type, new List<string> { id })))
                {
                    lock (sync)
                    {
                        Of(clients, appId).Remove(callback);
                    }
                }
            }
        }

        private static bool Call(INotificationEvent callback, Action call)
        {
            try
            {
                call();
                return true;
            }
            catch (Exception)
            {
                ((ICommunicationObject)callback).Abort();
                return false;
            }
        }

        private static List<T> Of<T>(Dictionary<string, List<T>> map, string appId)
        {
            if (!map.TryGetValue(appId, out List<T> list))
            {
                map[appId] = list = new List<T>();
            }
            return list;
        }

        private static void Require(string value, string name)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw Fault("InvalidArgument", $"The parameter {name} is empty.");
            }
        }

        private static FaultException<FaultInformation> Fault(string code, string message)
        {
            return new FaultException<FaultInformation>(new FaultInformation(code, message), message);
        }
    }

    /// <summary>
    /// Sends a FaultException&lt;FaultInformation&gt; as the reply of the call. Mono's duplex client hands the waiting
    /// call only a message with the operation's reply action, so a fault with its own action never reaches it (the
    /// call times out); and Mono writes a fault code without a namespace unprefixed, which its client cannot read.
    /// Mono reads no behaviour attributes of a service class, so the plugin adds it to the opened host's dispatchers.
    /// </summary>
    internal sealed class FaultAsReply : IErrorHandler
    {
        private const string Soap12Namespace = "http://www.w3.org/2003/05/soap-envelope";

        public bool HandleError(Exception error) => false;

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            if (error is FaultException<FaultInformation> faultException)
            {
                MessageFault messageFault = MessageFault.CreateFault(new FaultCode("Sender", Soap12Namespace),
                    faultException.Reason, faultException.Detail, new DataContractSerializer(typeof(FaultInformation)));
                fault = Message.CreateMessage(version, messageFault, OperationContext.Current.IncomingMessageHeaders.Action + "Response");
            }
        }
    }
}
