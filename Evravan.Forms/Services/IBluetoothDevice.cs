namespace Evravan.Forms.Services
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// A Bluetooth link to one controller. Incoming bytes arrive through DataReceived, not through
    /// a return value of Send.
    /// </summary>
    public interface IBluetoothDevice : IEquatable<IBluetoothDevice>, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        string Address { get; }

        string Name { get; }

        bool IsConnected { get; }

        /// <summary>
        /// Gets a value indicating true if the bluetooth device is trying to connect.
        /// </summary>
        bool IsConnecting { get; }

        /// <summary>
        /// Gets the dbm of the specific device. Only relevant on Android
        /// Find out more about the Received Signal Strength Indicator on <see cref="https://developer.android.com/reference/android/bluetooth/le/ScanResult.html#getRssi">Android Dev Center</see>
        /// </summary>
        int RSSI { get; }

        /// <summary>
        /// Connect to the device.
        /// </summary>
        /// <param name="timeout">Timeout to connect.</param>
        /// <returns>Returns true if connected, otherwise false. </returns>
        Task<bool> Connect(TimeSpan timeout);

        /// <summary>
        /// Closes the link. Connect or TryReconnect is needed before sending again.
        /// </summary>
        Task Disconnect();

        // not reactive since we have the event to sign us in!
        Task Send(byte[] buffer, int offset, int count);

        /// <summary>
        /// Tries to reconnect to the specific device.
        /// </summary>
        /// <returns>Returns true if reconnected, otherwise false.</returns>
        Task<bool> TryReconnect();

        /// <summary>
        /// Raised after Send has transmitted a buffer.
        /// </summary>
        event EventHandler DataTransmitted;

        /// <summary>
        /// Delivers raw received bytes. Telegram framing is done by the consumer.
        /// </summary>
        event EventHandler<byte[]> DataReceived;
    }
}
