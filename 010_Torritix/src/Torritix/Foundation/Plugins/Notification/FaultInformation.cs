/*
 * Carries an error code and message as a serializable data contract; the OTB client reads Message
 * from a fault's detail to build its NotificationException.
 */
using System;
using System.Runtime.Serialization;

namespace Torritix.Foundation.Plugins.Notification
{
    [DataContract]
    [Serializable]
    public class FaultInformation
    {
        private string errorcode;
        private string message;

        /// <summary>
        /// The empty constructor leaves both fields null until the properties are set.
        /// </summary>
        public FaultInformation() { }

        public FaultInformation(string errorCode, string message)
        {
            this.errorcode = errorCode;
            this.message = message;
        }

        [DataMember]
        public string ErrorCode
        {
            get { return this.errorcode; }
            set { this.errorcode = value; }
        }

        [DataMember]
        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }
    }
}
