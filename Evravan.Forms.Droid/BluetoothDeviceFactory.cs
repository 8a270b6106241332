/*
 * Delegate that builds an IBluetoothDevice from a peripheral.
 */
using Com.Jalvemex.Terminalio;
using Evravan.Forms.Droid.Bluetooth;
using Evravan.Forms.Services;

namespace Evravan.Forms.Droid;

public delegate IBluetoothDevice BluetoothDeviceFactory(ITIOPeripheral device);
