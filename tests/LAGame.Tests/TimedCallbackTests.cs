/*
 * Checks that a TimedCallback, joined as LAEngine.DelayAction joins it, runs its callback once and
 * leaves its timer stopped.
 */
using System.Threading;
using LAEngine;
using Xunit;

namespace LAGame.Tests
{
    public class TimedCallbackTests
    {
        [Fact]
        public void CallbackRunsOnceAndTheTimerStops()
        {
            int calls = 0;
            var called = new ManualResetEventSlim();
            // Joined as LAEngine.DelayAction joins them.
            var t = new TimedCallback();
            t.callbackHolder = new CallbackHolder(() => { Interlocked.Increment(ref calls); called.Set(); });
            t.Timer = new Timers.Timer(10, t.OnTimerTick);
            t.Timer.Start();
            // Waits up to five seconds for the first call.
            Assert.True(called.Wait(5000));
            // The extra 200 ms covers many 10 ms intervals, so a second tick would have shown up
            // in calls.
            Thread.Sleep(200);
            Assert.Equal(1, calls);
            Assert.False(t.Timer.Enabled);
        }
    }
}
