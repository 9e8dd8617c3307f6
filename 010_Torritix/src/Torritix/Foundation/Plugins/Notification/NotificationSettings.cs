using System.Runtime.Serialization;
namespace Torritix.Foundation.Plugins.Notification
{
    [System.Runtime.Serialization.DataContract]
    public class NotificationSettings
    {
        public bool OnScreenAlert { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class NotificationSettingItem
    {
        public System.Int32 Value { get; set; }
        public System.String Text { get; set; }

    }
}
