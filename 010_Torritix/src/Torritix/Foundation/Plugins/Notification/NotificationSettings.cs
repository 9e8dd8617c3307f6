/*
 * Data contracts for notification settings: a single alert switch, and a numeric value paired with
 * display text, as returned by GetRemindMeLaterListItem.
 */
using System.Runtime.Serialization;
namespace Torritix.Foundation.Plugins.Notification
{
    [System.Runtime.Serialization.DataContract]
    public class NotificationSettings
    {
        [DataMember]
        public bool OnScreenAlert { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class NotificationSettingItem
    {
        [DataMember]
        public System.Int32 Value { get; set; }
        [DataMember]
        public System.String Text { get; set; }

    }
}
