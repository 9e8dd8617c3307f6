/*
 * Declares the duplex WCF contracts of the notification push service. INotificationOTBPushApi
 * takes calls keyed by an app id, and INotificationEvent is the callback contract the service uses
 * to reach a connected client. Both use XmlSerializer formatting, so a NotificationItem travels as
 * its public properties.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Torritix.Client.Framework.Security;

namespace Torritix.Foundation.Plugins.Notification
{
    /// <summary>
    /// define the callback contract for notifications
    /// </summary>
    [ServiceContract]
    [XmlSerializerFormat]
    public interface INotificationEvent
    {
        /// <summary>
        /// This is one-way, so it must stay void, and the service sends it without waiting for the
        /// client's handler to finish.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnNotificationChanged(NotificationChangeType type, List<string> ids);

        [OperationContract(IsOneWay = true)]
        void OnShutdown();
    }

    /// <summary>
    /// CallbackContract makes this contract duplex, so a client opening it must supply an
    /// INotificationEvent implementation with the channel.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(INotificationEvent))]
    [AuthenticationRequired]
    [XmlSerializerFormat]
    public interface INotificationOTBPushApi
    {
        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        void OTBPush(NotificationItem notification, string appId);

        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        void OTBChangeState(string appId, string id, NotificationActionState state);

        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        List<NotificationItem> OTBQueryAllList(string appId);

        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        void OTBConnect(string appId);

        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        void OTBDisconnect(string appId);
    }
}
