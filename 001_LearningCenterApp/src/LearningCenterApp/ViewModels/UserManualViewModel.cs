/*
 * Supplies ContentModelBase with the user manual's local file path under the user data folder and
 * a fixed remote path for the same document.
 */
using System.IO;
using LearningCenterApp.ViewModels;


namespace LearningCenterApp.ViewModels
{
    public class UserManualViewModel : ContentModelBase
    {
        protected override string GetLocalPath()
        {
            return Path.Combine(Utils.Utils.UserDataPath, "usermanual.pdf");
        }

        protected override string GetRemotePath()
        {
            return "ftp://ftp.vendor.example/Manuals/tablets/tablet-7_Setup%20Guide_en-us.pdf";
        }
    }
}
