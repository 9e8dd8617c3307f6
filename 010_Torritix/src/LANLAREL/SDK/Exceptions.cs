/*
 * Defines the SDK's exception types: LANLARELUnavailableException derives from LANLARELException,
 * so one handler catches both, while NotificationException derives directly from Exception and
 * carries a message and an optional inner cause.
 */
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

    public class NotificationException : Exception
    {
        public NotificationException(string message)
            : base(message)
        {
        }

        public NotificationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
