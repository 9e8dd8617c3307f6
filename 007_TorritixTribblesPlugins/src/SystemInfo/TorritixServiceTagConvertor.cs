using System;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    /// <summary>
    /// Converts the service tag to the express service code.
    /// </summary>
    internal static class TorritixServiceTagConvertor
    {
        private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Reads the service tag as a base-36 number (0-9, A-Z, any case); 0 when it holds another character.
        /// </summary>
        /// <param name="serviceTag">The service tag</param>
        /// <returns>The express service code as a number</returns>
        public static long Base36decode(string serviceTag)
        {
            long result = 0;
            foreach (char c in (serviceTag ?? String.Empty).Trim().ToUpperInvariant())
            {
                int digit = Digits.IndexOf(c);
                if (digit < 0)
                {
                    return 0;
                }
                result = result * 36 + digit;
            }
            return result;
        }
    }
}
