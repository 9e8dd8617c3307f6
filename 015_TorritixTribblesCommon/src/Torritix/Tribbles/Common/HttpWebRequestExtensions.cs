using System;
using System.Net;

namespace Torritix.Tribbles.Common
{
    public static class HttpWebRequestExtensions
    {
        /// <summary>
        /// Sends the request through the system proxy (with the default credentials) unless that
        /// proxy bypasses the address. Error statuses, 304 included, throw WebException as
        /// GetResponse does.
        /// </summary>
        public static WebResponse GetResponseByProxy(this HttpWebRequest request)
        {
            IWebProxy proxy = WebRequest.GetSystemWebProxy();
            if (!proxy.IsBypassed(request.RequestUri))
            {
                request.Proxy = new WebProxy(proxy.GetProxy(request.RequestUri)) { Credentials = CredentialCache.DefaultCredentials };
            }
            return request.GetResponse();
        }
    }
}
