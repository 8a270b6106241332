// Stand-in for the TerminalIO library's TIOManager: a scan that finds the one peripheral of this machine.
using Android.OS;

namespace Com.Jalvemex.Terminalio
{
    public sealed class TIOManager : Java.Lang.Object
    {
        private readonly TIOPeripheral _peripheral = new TIOPeripheral("VSD+ 0001", "00:80:25:00:00:01", new TIOAdvertisement(-58));
        private ITIOManagerCallback _callback;

        private TIOManager()
        {
        }

        public static TIOManager Instance { get; } = new TIOManager();

        /// <summary>
        /// Scans until StopScan: the peripheral "VSD+ 0001" is found once, half a second after the
        /// start, reported on the main loop. A new StartScan replaces the running scan's callback.
        /// </summary>
        public void StartScan(ITIOManagerCallback callback)
        {
            _callback = callback;
            new Handler(Looper.MainLooper).PostDelayed(() =>
            {
                if (_callback == callback)
                {
                    callback.OnPeripheralFound(_peripheral);
                }
            }, 500);
        }

        public void StopScan()
        {
            _callback = null;
        }
    }
}
