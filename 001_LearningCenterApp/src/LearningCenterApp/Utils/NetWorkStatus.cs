namespace LearningCenterApp.Utils
{
    public class NetWorkStatus
    {
        public static ConnectStatus GetNetWorkStatus()
        {
            int connectDes = 0;
            if (!NativeMethods.InternetGetConnectedState(out connectDes, 0))
            {
                return ConnectStatus.INTERNET_CONNECTION_NULL;
            }
            if ((connectDes & 1) != 0)
            {
                return ConnectStatus.INTERNET_CONNECTION_MODEM;
            }
            if ((connectDes & 2) != 0)
            {
                return ConnectStatus.INTERNET_CONNECTION_LAN;
            }
            if ((connectDes & 4) != 0)
            {
                return ConnectStatus.INTERNET_CONNECTION_PROXY;
            }
            if ((connectDes & 8) != 0)
            {
                return ConnectStatus.INTERNET_CONNECTION_MODEM_BUSY;
            }
            return ConnectStatus.INTERNET_CONNECTION_NULL;
        }
    }
}
