using System.Net;
using Torritix.Tribbles.ContentUpdate.Common;

namespace Torritix.Tribbles.Plugins.ContentUpdate.Repositories
{
    using Constants = Torritix.Tribbles.ContentUpdate.Common.Constants;

    class ContentServerStatusDetector : IContentServerStatus
    {
        private const string MaintenanceFileName = "UnderMaintenance.txt";

        /// <summary>
        /// Check whether the autoupdate is under the maintenance
        /// </summary>
        /// <returns></returns>
        bool IContentServerStatus.IsUnderMaintenance
        {
            get
            {
                return IsMaintenanceFlagExisting();
            }
        }


        private bool IsMaintenanceFlagExisting()
        {
            bool flagExists = false;

            //Request a file from the maintenance folder
            WebRequest request = HttpWebRequest.Create(Constants.GetAkamaiFullPath(MaintenanceFileName));
                request.Method = "HEAD"; 

            try
            {
                // We are only interested in whether Maintenance flag folder is existing or not
                using (WebResponse response = request.GetResponse())
                {
                    flagExists = true;
                }             
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                // Nothing need to be done. For the local access url, if the file is not existing,
                // WebException will be fired ("The remote server returned an error: (403) Forbidden.")
                // So here use this way to find the path is valid or not 
            }
            
            return flagExists;
        }
    }
}
