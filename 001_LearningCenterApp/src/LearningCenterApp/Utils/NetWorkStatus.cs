/*
 * Reports the machine's internet connection type by calling the native InternetGetConnectedState
 * and reducing its returned flag bits to a single ConnectStatus value.
 */
namespace LearningCenterApp.Utils
{
    public class NetWorkStatus
    {
        public static ConnectStatus GetNetWorkStatus()
        {
            int connectDes = 0;
            // If the native call fails, the result is NULL no matter what flags it wrote.
            if (!NativeMethods.InternetGetConnectedState(out connectDes, 0))
            {
                return ConnectStatus.INTERNET_CONNECTION_NULL;
            }
            // Flags are tested in a fixed order (modem, LAN, proxy, modem busy) and the first set
            // bit wins, so a LAN-plus-proxy result reports LAN.
            if ((connectDes & (int)ConnectStatus.INTERNET_CONNECTION_MODEM) != 0)
            {
                return ConnectStatus.INTERNET_CONNECTION_MODEM;
            }
            if ((connectDes & (int)ConnectStatus.INTERNET_CONNECTION_LAN) != 0)
            {
                return ConnectStatus.INTERNET_CONNECTION_LAN;
            }
            if ((connectDes & (int)ConnectStatus.INTERNET_CONNECTION_PROXY) != 0)
            {
                return ConnectStatus.INTERNET_CONNECTION_PROXY;
            }
            if ((connectDes & (int)ConnectStatus.INTERNET_CONNECTION_MODEM_BUSY) != 0)
            {
                return ConnectStatus.INTERNET_CONNECTION_MODEM_BUSY;
            }
            // The call succeeded but none of the tested bits were set.
            return ConnectStatus.INTERNET_CONNECTION_NULL;
        }
    }
}
