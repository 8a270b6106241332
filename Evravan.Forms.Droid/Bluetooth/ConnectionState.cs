/*
 * Connection states whose integer values BluetoothDevice compares with
 * ITIOConnection.ConnectionState.
 */
namespace Evravan.Forms.Droid.Bluetooth;

public enum ConnectionState
{
    Connected = 2,
    Connecting = 1,
    Disconnected = 0,
    Disconnecting = 3
}
