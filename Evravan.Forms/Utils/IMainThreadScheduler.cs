using System.Reactive.Concurrency;

namespace Evravan.Forms.Utils
{
    /// <summary>
    /// Scheduler that runs work on the UI thread. The platform project provides the implementation.
    /// </summary>
    public interface IMainThreadScheduler : IScheduler
    {
    }
}
