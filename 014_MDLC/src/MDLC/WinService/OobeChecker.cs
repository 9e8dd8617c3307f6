/*
 * Reports whether Windows setup has finished by comparing the ImageState registry value with
 * IMAGE_STATE_COMPLETE, ignoring case. It can also block the calling thread, polling once a
 * minute, until setup has finished.
 */
using Torritix.Tribbles.Common;
using Torritix.Tribbles.Common.Logging;
using Torritix.Tribbles.MDLCService.Common;
using System;
using System.Threading;

namespace MDLC.WinService
{
    public class OobeChecker
    {
        ConfigurationMgr cfgMgr;
        ConfigurationMgr CfgMgr
        {
            get
            {
                if (cfgMgr == null)
                {
                    // The same path is used for reading and writing, and the logger discards its
                    // output.
                    cfgMgr = new ConfigurationMgr(Constants.OobePathKey, Constants.OobePathKey, new EmptyLogger());
                }
                return cfgMgr;
            }
        }

        public void WaitForOobeComplete()
        {
            if (IsOobeCompleted()) return;
            do
            {
                ServiceContext.Logger.Info("Oobe is not completed, 1 minutes later check it again.");
                Thread.Sleep(1000 * 60);
            } while (!IsOobeCompleted());
            ServiceContext.Logger.Info("Oobe is completed.");
        }


        internal bool IsOobeCompleted()
        {
            return string.Equals(Constants.OobeComplete, CfgMgr.GetValue(Constants.OobeKey), StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
