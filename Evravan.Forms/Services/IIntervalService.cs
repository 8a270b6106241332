using System;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Schedules an an interval.
    /// </summary>
    public interface IIntervalService
    {
        /// <summary>
        /// Use this method to create an interval object.
        /// The UI scheduler will iterate the interval time of the specific interval.
        /// </summary>
        /// <param name="timeSpan"></param>
        /// <returns></returns>
        IObservable<long> Interval(TimeSpan timeSpan);
    }
}
