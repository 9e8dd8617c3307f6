/*
 * Fault detail for the system information contracts, holding an error code and a message. Both are
 * data members reached through properties backed by private fields.
 */
using System;
using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.SystemInfo.Contracts
{
    [Serializable]
    [DataContract]
    public class SystemInfoFault
    {
        /// <summary>
        /// Leaves both fields null.
        /// </summary>
        public SystemInfoFault() { }

        public SystemInfoFault(string errorCode, string message)
        {
            errorcode = errorCode;
            this.message = message;
        }

        private string errorcode;
        [DataMember]
        public string ErrorCode
        {
            get { return errorcode; }
            set { errorcode = value; }
        }

        private string message;
        [DataMember]
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
    }
}
