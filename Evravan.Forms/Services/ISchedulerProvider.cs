using System.Reactive.Concurrency;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Schedulers for observables. UI work must be observed on Ui.
    /// </summary>
    public interface ISchedulerProvider
    {
        // UI directly connected to Xamarin
        IScheduler Ui { get; }

        // Work that runs neither on the UI nor on the device, e.g. file system operations.
        IScheduler TaskPool { get; }

        // Dedicated thread for long running work.
        IScheduler NewThread { get; }
    }
}
