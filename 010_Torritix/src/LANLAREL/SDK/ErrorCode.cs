using Torritix.Foundation.Plugins.Notification;
using System;

namespace LANLAREL.SDK
{
    public class LANLARELException : Exception
    {
        public LANLARELException()
            : base()
        {
        }
    }

    public class LANLARELUnavailableException : LANLARELException
    {
        public LANLARELUnavailableException()
            : base()
        {
        }
    }
}
