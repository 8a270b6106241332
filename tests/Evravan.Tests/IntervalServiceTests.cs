/*
 * Checks that IntervalService produces its ticks on the provider's UI scheduler. A
 * HistoricalScheduler in that slot lets the test advance virtual time by hand, and the other two
 * schedulers throw if used.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Evravan.Forms.Services;
using Xunit;

namespace Evravan.Tests
{
    public class IntervalServiceTests
    {
        private class Schedulers : ISchedulerProvider
        {
            public IScheduler Ui { get; } = new HistoricalScheduler();
            public IScheduler TaskPool => throw new NotSupportedException();
            public IScheduler NewThread => throw new NotSupportedException();
        }

        [Fact]
        public void Ticks_are_delivered_by_the_ui_scheduler()
        {
            var schedulers = new Schedulers();
            var ticks = new List<long>();

            // Advancing 3 seconds with a 1-second period fires at 1, 2 and 3 seconds, carrying 0,
            // 1 and 2. Leaving the using block ends the subscription.
            using (new IntervalService(schedulers).Interval(TimeSpan.FromSeconds(1)).Subscribe(ticks.Add))
            {
                ((HistoricalScheduler)schedulers.Ui).AdvanceBy(TimeSpan.FromSeconds(3));
            }

            Assert.Equal(new long[] { 0, 1, 2 }, ticks);
        }
    }
}
