using Com.Jalvemex.Terminalio;
using Evravan.Forms.Services;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.OS;

namespace Evravan.Forms.Droid.Bluetooth
{
    /// <summary>
    /// Bluetooth through the activity (adapter state, switching on, permissions) and the
    /// TerminalIO scanner. One wrapper is made per peripheral address and kept, so a device found
    /// again by a later scan is the same object, connection state included.
    /// </summary>
    public class DroidBluetoothService : IBluetoothService
    {
        private readonly BootstrapActivity _activity;
        private readonly BluetoothDeviceFactory _deviceFactory;
        private readonly Dictionary<string, IBluetoothDevice> _devices = new Dictionary<string, IBluetoothDevice>();

        /// <summary>
        /// The callback of the scan that runs now; null when none runs.
        /// </summary>
        private ScanCallback? _activeScan;

        public DroidBluetoothService(BootstrapActivity activity, BluetoothDeviceFactory deviceFactory)
        {
            _activity = activity;
            _deviceFactory = deviceFactory;
        }

        public bool? IsBluetoothEnabled() => _activity.IsBluetoothEnabled();

        public Task<bool> EnableBluetooth() => _activity.EnableBluetooth();

        /// <summary>
        /// Cold: each subscription asks for the permissions, then scans until it is disposed and
        /// hands on each peripheral once. Missing permissions end it with an error.
        /// </summary>
        public IObservable<IBluetoothDevice> ListBluetoothDevices()
        {
            return Observable.Create<IBluetoothDevice>(async (observer, cancellationToken) =>
            {
                if (!await HasScanPermissions())
                {
                    observer.OnError(new UnauthorizedAccessException("No permission to scan for Bluetooth devices"));
                    return Disposable.Empty;
                }

                var handedOn = new HashSet<string>();
                var scan = new ScanCallback(peripheral =>
                {
                    if (handedOn.Add(peripheral.Address))
                    {
                        observer.OnNext(GetDevice(peripheral));
                    }
                });
                _activeScan = scan;
                TIOManager.Instance.StartScan(scan);

                return Disposable.Create(() =>
                {
                    // A newer scan has replaced this one in the scanner; only the running scan
                    // stops it.
                    if (_activeScan == scan)
                    {
                        TIOManager.Instance.StopScan();
                        _activeScan = null;
                    }
                });
            });
        }

        /// <summary>
        /// From Android 12 (S) scanning needs the Bluetooth permissions; before, it needs the
        /// location permission and location switched on.
        /// </summary>
        private async Task<bool> HasScanPermissions()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
            {
                return await _activity.HasBluetoothPermission();
            }

            return await _activity.HasCoarseLocationPermission() && await _activity.EnableLocation();
        }

        private IBluetoothDevice GetDevice(ITIOPeripheral peripheral)
        {
            lock (_devices)
            {
                if (!_devices.TryGetValue(peripheral.Address, out var device))
                {
                    device = _deviceFactory(peripheral);
                    _devices[peripheral.Address] = device;
                }
                return device;
            }
        }

        /// <summary>
        /// Passes found peripherals on; an update of a peripheral counts as finding it.
        /// </summary>
        private class ScanCallback : Java.Lang.Object, ITIOManagerCallback
        {
            private readonly Action<ITIOPeripheral> _onPeripheral;

            public ScanCallback(Action<ITIOPeripheral> onPeripheral)
            {
                _onPeripheral = onPeripheral;
            }

            public void OnPeripheralFound(ITIOPeripheral p0) => _onPeripheral(p0);

            public void OnPeripheralUpdate(ITIOPeripheral p0) => _onPeripheral(p0);
        }
    }
}
