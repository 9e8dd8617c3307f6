using System;

namespace Torritix.Tribbles.Common
{
    /// <summary>
    /// On Windows the service (running as SYSTEM) runs these actions as the logged-on user, with
    /// that user's token. This machine has no such token to take, so the action runs inline, as
    /// the current user.
    /// </summary>
    public static class Impersonator
    {
        public static void RunImpersonated(Action action)
        {
            action();
        }
    }
}
