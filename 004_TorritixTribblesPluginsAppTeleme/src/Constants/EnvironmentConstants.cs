/*
 * String codes for the three environments; Test is "1" and Development "2", the reverse of
 * EnvironmentStatus order.
 */
using System;

namespace Torritix.Tribbles.Plugins.AppTelemetry.Constants
{
    static class EnvironmentConstants
    {
        public const String Production = "0";
        public const String Test = "1";
        public const String Development = "2";
    }
}
