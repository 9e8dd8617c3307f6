/*
 * Two SingleInstance objects share one id and pipe name, so the first one created becomes the
 * first instance and listens on the pipe. The later one sends its argument string over that pipe,
 * and the first raises ArgumentsReceived with it.
 */
using System;
using System.Threading.Tasks;
using LearningCenterApp.Utils.SingleInstance;
using Xunit;

namespace App.Tests
{
    public class SingleInstanceTests
    {
        [Fact]
        public void LaterLaunchHandsItsArgumentsToTheFirst()
        {
            Guid id = Guid.NewGuid();
            // A new GUID in the pipe name keeps this pipe apart from other runs of the test.
            string pipe = "app-tests-" + id.ToString("N");
            using (SingleInstance first = new SingleInstance(id, pipe))
            {
                var received = new TaskCompletionSource<string>();
                // The event fires on another thread, so the text goes into a TaskCompletionSource
                // for the test thread to wait on.
                first.ArgumentsReceived += (sender, e) => received.TrySetResult(e.Data);
                first.ListenForArgumentsFromSuccessiveInstances();

                using (SingleInstance later = new SingleInstance(id, pipe))
                {
                    Assert.True(first.IsFirstInstance);
                    Assert.False(later.IsFirstInstance);
                    Assert.True(later.PassArgumentsToFirstInstance("/content|Wireless Troubleshooting"));
                }

                // The later instance is disposed before this wait, so the text must already have
                // been sent.
                Assert.True(received.Task.Wait(5000));
                Assert.Equal("/content|Wireless Troubleshooting", received.Task.Result);
            }
        }
    }
}
