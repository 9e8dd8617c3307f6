/*
 * Static string names shared across the app; the private constructor prevents instances, so
 * members are read only through the class itself.
 */
namespace LearningCenterApp.Constants
{
    public class BasicConstant
    {
        private BasicConstant() { }

        public static readonly string SingleInstanceName = "{F04FFDAF-D78A-4556-A3D9-B59904CC78ED}";

        public static readonly string SingleInstanceNamedPipeName = "Torritix" + "{277B31A2-F476-410E-AAAA-241796758ACA}";

        public static readonly string ServiceName = "Torritix Help & Support";
    }
}
