/*
 * Builds request URLs. ConvertToQueryString turns a NameValueCollection into '?k=v&k=v' with
 * URL-encoded keys and values, and CreateUrl appends that text to the base URL's string.
 */
using System;
using Torritix.Tribbles.Common;
using System.Linq;
using System.Collections.Specialized;
using System.Web;

namespace Torritix.Tribbles.Plugins.AppTelemetry.Repository
{
    public static class HttpHelper
    {
        /// <summary>
        /// Converts a NameValueCollection to a QueryString string
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static string ConvertToQueryString(this NameValueCollection collection)
        {
            // A null collection adds nothing to the URL.
            if (collection == null)
                return string.Empty;

            // GetValues gives each value of a repeated key its own pair; for example, key a with
            // values 1 and 2 yields 'a=1&a=2'. UrlEncode turns spaces into '+'.
            var query = collection.AllKeys
                                    .SelectMany(key => collection.GetValues(key),
                                                (key, value) => StringUtil.Format("{0}={1}", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(value)))
                                    .ToArray();

            // Join combines the elements of an array using a separator.
            return "?" + String.Join("&", query);
        }

        /// <summary>
        /// Takes a BaseUrl and a NameValueCollection and appends the QueryString built by ConvertToQueryString
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <param name="queryStringParameters"></param>
        /// <returns></returns>
        public static Uri CreateUrl(Uri baseUrl, NameValueCollection queryStringParameters)
        {
            // A null base gives null, which CreateDawsRequestImpl checks for.
            if (baseUrl != null)
                return new Uri(baseUrl.ToString() + ConvertToQueryString(queryStringParameters));

            return null;
        }
    }
}
