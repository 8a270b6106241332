/*
 * Stores the managed id of the thread that first calls Init; MainThreadId keeps its initial marker
 * value until then, and later calls change nothing.
 */
using System.Threading;

namespace Evravan.Forms.Utils
{
    public class MainThreadInfo
    {
        private static int _mainThreadId = -69;

        public static int MainThreadId => _mainThreadId;

        private MainThreadInfo()
        {
        }

        public static void Init()
        {
            if (_mainThreadId == -69)
                _mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }
    }
}
