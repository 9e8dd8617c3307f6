/*
 * Implicit values: Production 0, Development 1, Test 2.
 */
namespace Torritix.Tribbles.Plugins.AppTelemetry.Repository
{
    public enum EnvironmentStatus
    {
        Production,
        Development,
        Test
    }
}
