/*
 * Gives strings a guard that throws ArgumentException, naming the parameter, whenever the value is
 * null or empty.
 */
using System;

namespace LANLAREL.SDK
{
    internal static class StringExtension
    {
        internal static void NullOrEmptyThrow(this string str, string parameterName)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentException(string.Format("The parameter {0} is null", parameterName), parameterName);
            }
        }
    }
}
