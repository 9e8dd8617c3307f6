/*
 * Declares the request/reply and duplex WCF contracts a client uses against the notification
 * service. INotificationRetrieveAPI reads and changes notifications by id, by state or by app id.
 * INotificationSubscriptionAPI registers a client under an app id, so the service can push changes
 * and shutdown through the INotificationEvent callback declared beside the push contract. Every
 * operation may return a typed fault carrying FaultInformation.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Torritix.Client.Framework.Security;


namespace Torritix.Foundation.Plugins.Notification
{
	/// <summary>
	/// Main service interface for the Notification service.  Not for external use.
	/// </summary>
	[ServiceContract]
    [AuthenticationRequired]
    [XmlSerializerFormat]	// make rest API usable
	public interface INotificationRetrieveAPI
	{
        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        void Archive(string id);

        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        void Delete(string id);

        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        void DeleteCache();

        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        bool CheckState();
        
        /// <summary>
        /// Pairs with GetActionState: both key a notification by its Id string and use the same
        /// NotificationActionState values.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        void SetActionState(string id, NotificationActionState state);

        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        NotificationActionState GetActionState(string id);

        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        // get notifications if state changed in cache
        List<NotificationItem> GetNotificationOnClient(NotificationActionState state, string appId);

        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        // get notifications if state changed in cache
        List<NotificationItem> SyncAndGetNotificationOnClient(NotificationActionState state, string appId);

        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        List<NotificationSettingItem> GetRemindMeLaterListItem();

        [OperationContract]
        [FaultContract(typeof(FaultInformation))]
        void ResetsNewNotification();
    }

    /// <summary>
    /// This uses the same callback contract as INotificationOTBPushApi, so one client
    /// implementation of INotificationEvent serves both, and Connect has to be called over a duplex
    /// channel that supplies it.
    /// </summary>
    [ServiceContract(CallbackContract = typeof (INotificationEvent))]
    [AuthenticationRequired]
    [XmlSerializerFormat]
	public interface INotificationSubscriptionAPI
	{
		[OperationContract]
        [FaultContract(typeof(FaultInformation))]
		void Connect(string appId);

		[OperationContract]
        [FaultContract(typeof(FaultInformation))]
		void Disconnect(string appId);
	}

}
