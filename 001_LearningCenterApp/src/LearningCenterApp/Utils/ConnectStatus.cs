namespace LearningCenterApp.Utils
{
    /// <summary>
    /// The internet connect status.
    /// </summary>
    public enum ConnectStatus
    {
        /// <summary>
        /// The internet connection null.
        /// </summary>
        INTERNET_CONNECTION_NULL = -1,

        /// <summary>
        /// The internet connection modem.
        /// </summary>
        INTERNET_CONNECTION_MODEM = 0x0001,

        /// <summary>
        /// The internet connection lan.
        /// </summary>
        INTERNET_CONNECTION_LAN = 0x0002,

        /// <summary>
        /// The internet connection proxy.
        /// </summary>
        INTERNET_CONNECTION_PROXY = 0x0004,

        /// <summary>
        /// The internet connection modem busy.
        /// </summary>
        INTERNET_CONNECTION_MODEM_BUSY = 0x0008
    }
}
