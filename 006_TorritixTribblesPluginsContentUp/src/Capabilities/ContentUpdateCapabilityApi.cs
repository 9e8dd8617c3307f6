/*
 * Exposes the update status and session login and logout by forwarding each call to the shared
 * UpdateScheduler instance, so every API object reads and drives the same scheduler state.
 */
namespace Torritix.Tribbles.Plugins.ContentUpdate.Capabilities
{
    public class ContentUpdateCapabilityApi : IContentUpdateCapabilitiesApi
    {      
        public UpdatingStatusEnum UpdateStatus
        {
            get
            {
                return UpdateScheduler.Instance.UpdateStatus;
            }
        }

        public void Login()
        {
            UpdateScheduler.Instance.Login();
        }

        public void Logout(bool updatingApplication)
        {
            UpdateScheduler.Instance.Logout(updatingApplication);
        }
    }
}
