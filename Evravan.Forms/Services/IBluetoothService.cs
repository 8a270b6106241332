/*
 * Bluetooth adapter access: a nullable enabled flag, an async enable call, and an observable
 * stream of devices.
 */
using System;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public interface IBluetoothService
    {
        bool? IsBluetoothEnabled();

        Task<bool> EnableBluetooth();

        IObservable<IBluetoothDevice> ListBluetoothDevices();
    }
}
