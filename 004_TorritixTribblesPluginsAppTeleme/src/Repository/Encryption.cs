/*
 * Signs request parameters with HMAC-SHA256. The collection overload joins every pair except hmac
 * as 'key=value', in sorted key order with '|' between pairs. The string overload hashes that text
 * with a key made from the trimmed, upper-cased secret and returns Base64.
 */
using System;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using System.Globalization;

namespace Torritix.Tribbles.Plugins.AppTelemetry.Repository
{
    /// <summary>
    /// Encryption class computes the HMAC of the Prameters.
    /// </summary>
    public static class Encryption
    {
        public static string ComputeHash(string secretKey, NameValueCollection collection)
        {
            var hashMessage = new StringBuilder();
            // A null collection returns an empty string without hashing.
            if (collection == null)
                return string.Empty;

            // hash all QueryString values in alphabetical order
            foreach (var key in collection.AllKeys.OrderBy(k => k))
            {
                // Any hmac parameter is left out, compared case-insensitively, so the signature
                // never covers itself. For example, keys ts=2, a=1 and hmac sign 'a=1|ts=2'.
                if (key.ToLower(new CultureInfo("en")) != "hmac")
                    hashMessage.AppendFormat("{0}={1}|", key, collection[key]);
            }

            var hash = hashMessage.ToString().TrimEnd(new[] { '|' });
            return ComputeHash(secretKey, hash);
        }

        public static string ComputeHash(string secretKey, string stringToHash)
        {
            // A null secret is treated as an empty one.
            if (secretKey == null)
            {
                secretKey = string.Empty;
            }
            secretKey = secretKey.Trim();

            // Hash message with secret key
            var key = Encoding.UTF8.GetBytes(secretKey.ToUpper(new CultureInfo("en")));
            var strMsg = Encoding.UTF8.GetBytes(stringToHash);

            string hmac;
            using (var hmacsha256 = new HMACSHA256(key))
                hmac = Convert.ToBase64String(hmacsha256.ComputeHash(strMsg));
            return hmac;
        }
    }
}
