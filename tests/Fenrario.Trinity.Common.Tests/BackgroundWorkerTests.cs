/*
 * Tests a named BackgroundWorker that runs a handler every few seconds, including the restarts
 * that follow a change of handler or interval while it is started.
 */
using System;
using System.Threading;
using Fenrario.Trinity.Common.Utilities;
using Xunit;

namespace Fenrario.Trinity.Common.Tests
{
    public class BackgroundWorkerTests
    {
        [Fact]
        public void StartRunsTheHandlerAtOnceAndEachIntervalUntilStop()
        {
            var runs = 0;
            var worker = new BackgroundWorker("monitor", 1, () => Interlocked.Increment(ref runs));

            worker.Start();
            Assert.Equal(1, runs);
            Assert.True(worker.IsStarted);
            // Waits up to about 5 s (100 × 50 ms) for the 1-second interval to run the handler a
            // second time.
            for (var i = 0; i < 100 && runs < 2; i++)
                Thread.Sleep(50);
            Assert.True(runs >= 2);

            worker.Stop();
            Assert.False(worker.IsStarted);
            // The 300 ms pause lets a run already under way finish. The further 1.5 s, longer than
            // the interval, must add no run.
            Thread.Sleep(300);
            var stopped = runs;
            Thread.Sleep(1500);
            Assert.Equal(stopped, runs);
        }

        [Fact]
        public void ANewHandlerOrIntervalRestartsAStartedWorker()
        {
            var replaced = 0;
            var worker = new BackgroundWorker("monitor", 60, () => { });
            worker.Start();

            worker.LogicHandlerDelegate = () => replaced++;
            worker.LoopIntervalSeconds = 30;

            // Each setter restarts the started worker, and each restart runs the new handler at
            // once, which gives two runs. The 30-second interval adds none while the test lasts.
            Assert.Equal(2, replaced);
            Assert.True(worker.IsStarted);
            worker.Stop();
        }

        [Fact]
        public void ANullHandlerIsRefused()
        {
            Assert.Throws<ArgumentNullException>(() => new BackgroundWorker("monitor", 1, null));
        }
    }
}
