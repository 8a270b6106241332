using System.Reactive.Concurrency;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Provides the other schedulers like 
    /// the UI scheduler and more
    /// </summary>
    public class SchedulerProvider : ISchedulerProvider
    {
        /// <inheritdoc />
        public IScheduler Ui => IoC.Get<Utils.IMainThreadScheduler>();

        /// <inheritdoc />
        public IScheduler TaskPool => TaskPoolScheduler.Default;

        /// <inheritdoc />
        public IScheduler NewThread => NewThreadScheduler.Default;
    }
}
