/*
 * Stand-in for the maker's agent framework (Torritix.Client.Framework): Tryblock, the framework's
 * "run and swallow" helper. It runs an action, logs any exception to the given logger, hands it to
 * the handler, always runs the finally action, and never lets an exception out.
 */
using System;
using Torritix.Tribbles.Common.Logging;

namespace Torritix.Client.Framework
{
    public static class Tryblock
    {
        public static void Run(Action action, ILog logger = null, Action<Exception> exceptionHandler = null, Action @finally = null)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                logger?.Error(ex);
                if (exceptionHandler != null)
                {
                    Swallow(() => exceptionHandler(ex), logger);
                }
            }
            finally
            {
                if (@finally != null)
                {
                    Swallow(@finally, logger);
                }
            }
        }

        private static void Swallow(Action action, ILog logger)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                logger?.Error(ex);
            }
        }
    }
}
