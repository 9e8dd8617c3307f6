/*
 * Carries one notification between the service and its clients. The class is Serializable with no
 * data contract, so under the XmlSerializer format of the notification contracts its public
 * read/write properties form the message.
 */
using System;
namespace Torritix.Foundation.Plugins.Notification
{
    [Serializable]
    public class NotificationItem
    {
        public NotificationItem()
        {
            // XmlSerializer runs this constructor before it reads the message, so a message
            // without a ShowToast element still yields true.
            this.ShowToast = true;
        }

        public Torritix.Foundation.Plugins.Notification.NotificationActionState ActionState { get; set; }

        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string Severity { get; set; }
        public string Action1Text { get; set; }
        public string Action1Uri { get; set; }
        public string IconPath { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string AppName { get; set; }
        public bool ShowToast { get; set; }
        public bool IsMessage { get; set; }
        public string TargetAppId { get; set; }

    }
}
