/*
 * String helpers fixed to the en-US culture, so output doesn't depend on the current thread
 * culture; ToLower returns an empty string for null or empty input.
 */
using System;
using System.Globalization;

namespace Torritix.Tribbles.Common
{
    public static class StringUtil
    {
        public static string Format(string format, params object[] args)
        {
            return string.Format(new CultureInfo("en-US"), format, args);
        }

        public static string ToLower(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return value.ToLower(new CultureInfo("en-US"));
        }
    }
}
