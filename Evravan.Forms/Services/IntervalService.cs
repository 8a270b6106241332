/*
 * Timer ticks are delivered on the UI scheduler that the injected scheduler provider supplies, so
 * subscribers can act on the UI thread.
 */
using System;
using System.Reactive.Linq;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Intervals whose ticks the UI scheduler delivers.
    /// </summary>
    public class IntervalService : IIntervalService
    {
        private readonly ISchedulerProvider _schedulerProvider;

        public IntervalService(ISchedulerProvider schedulerProvider)
        {
            _schedulerProvider = schedulerProvider;
        }

        /// <inheritdoc />
        public IObservable<long> Interval(TimeSpan timeSpan)
        {
            // Each subscription starts its own timer, emitting 0 after one full timeSpan, then 1,
            // 2 and so on.
            return Observable.Interval(timeSpan, _schedulerProvider.Ui);
        }
    }
}
