/*
 * Supplies ContentModelBase with the start guide's local file path under the user data folder and
 * a fixed remote path for the same document.
 */
using System.IO;
using LearningCenterApp.Utils;


namespace LearningCenterApp.ViewModels
{
    public class StartGuideViewModel : ContentModelBase
    {
        protected override string GetLocalPath()
        {
            return Path.Combine(Utils.Utils.UserDataPath, "startguide.pdf");
        }

        protected override string GetRemotePath()
        {
            return "ftp://ftp.vendor.example/Manuals/tablets/tablet-11-pro_User's%20Guide_en-us.pdf";
        }
    }
}
