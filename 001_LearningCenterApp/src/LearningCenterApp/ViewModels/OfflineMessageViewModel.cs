/*
 * Supplies the name shown on the offline message; unless a name was set, the getter falls back to
 * the machine name and caches it.
 */
using Torritix.Client.LearningCenter.UI.Common;

namespace LearningCenterApp.ViewModels
{
    public class OfflineMessageViewModel : ViewModelBase
    {
        private string deviceUser;

        public OfflineMessageViewModel()
        {
        }

        public string DeviceUser
        {
            get
            {
                // Setting null makes the next read fall back to the machine name again.
                if(deviceUser == null)
                {
                    deviceUser = System.Environment.MachineName;
                }
                return deviceUser;
            }
            set
            {
                deviceUser = value;
            }
        }
    }
}
