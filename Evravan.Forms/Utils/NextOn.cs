/*
 * Three scheduling targets, UI (0), TaskPool (1) and NewThread (2), named like
 * ISchedulerProvider's schedulers.
 */
namespace Evravan.Forms.Utils
{
    public enum NextOn
    {
        UI,
        TaskPool,
        NewThread
    }
}
