/*
 * Two creation targets, TaskPool (0) and NewThread (1); NextOn adds UI to these.
 */
namespace Evravan.Forms.Utils
{
    public enum CreateOn
    {
        TaskPool,
        NewThread
    }
}
