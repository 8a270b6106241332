/*
 * Wraps a Bluetooth peripheral from the Com.Jalvemex.Terminalio binding as an IBluetoothDevice
 * that reports connection state, RSSI and data through PropertyChanged and two events. Connect
 * goes through ConnectWithouthDelay, which opens one ITIOConnection per attempt with a fresh
 * ConnectionCallBack and a timeout watchdog, both completing the same TaskCompletionSource. The
 * callback sends connect, failure, disconnect, data and RSSI notifications back into its owning
 * device. Send and Disconnect act on whichever connection is current in _connection, the only link
 * state these paths share.
 */
using Com.Jalvemex.Terminalio;
using Evravan.Forms.Exceptions;
using Evravan.Forms.Services;
using System;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.ComponentModel;

namespace Evravan.Forms.Droid.Bluetooth
{
    public sealed class BluetoothDevice : IBluetoothDevice
    {
        /// <summary>
        /// The scanned peripheral: Address and Name come from it, and every connection attempt is
        /// opened on it.
        /// </summary>
        private readonly ITIOPeripheral _bluetoothDevice;


        /// <summary>
        /// The latest attempt or open link. It is null before the first attempt, after Disconnect
        /// and after an attempt the watchdog tore down.
        /// </summary>
        private ITIOConnection? _connection;

        private int _rssi;

        public BluetoothDevice(ITIOPeripheral bluetoothDevice)
        {
            _bluetoothDevice = bluetoothDevice;

            // Seeded from the advertisement and later overwritten by OnReadRemoteRssi.
            RSSI = _bluetoothDevice.Advertisement.Rssi;
        }

        public string Address => _bluetoothDevice.Address;
        public string Name => _bluetoothDevice.Name;
        /// <summary>
        /// The library reports its state as an int, which is matched against ConnectionState. With
        /// no connection, both flags are false.
        /// </summary>
        public bool IsConnected => _connection != null && _connection.ConnectionState == (int)ConnectionState.Connected;
        public bool IsConnecting => _connection != null && _connection.ConnectionState == (int)ConnectionState.Connecting;
        public int RSSI
        {
            get => _rssi;
            set
            {
                _rssi = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Both flags come from the same _connection, so they are always announced together.
        /// </summary>
        private void RaiseConnectionPropChanged()
        {
            RaisePropertyChanged(nameof(IsConnecting));
            RaisePropertyChanged(nameof(IsConnected));
        }


        /// <summary>
        /// Exceptions while starting the attempt become false. Success always waits a further 250
        /// ms, even when the device was already connected.
        /// </summary>
        public async Task<bool> Connect(TimeSpan timeout)
        {
            try
            {
                if (await ConnectWithouthDelay(timeout) == false)
                {
                    return false;
                }

            }
            catch (Exception)
            {
                return false;
            }
            await Task.Delay(250);
            return true;
        }

        /// <summary>
        /// The result is true from OnConnected, false from OnConnectFailed, or false from the
        /// watchdog. An already connected device gets an immediate true and no new connection.
        /// </summary>
        Task<bool> ConnectWithouthDelay(TimeSpan timeout)
        {
            if (IsConnected)
            {
                return Task.FromResult(true);
            }

            var tcs = new TaskCompletionSource<bool>();
            var cb = new ConnectionCallBack(tcs, RaiseConnectionPropChanged, this);
            // A previous attempt that is still connecting or did not connect is let go before it
            // is replaced, as its watchdog then leaves it alone.
            _connection?.Cancel();
            _connection?.Disconnect();
            _connection?.Dispose();
            var conn = _bluetoothDevice.Connect(cb);
            _connection = conn;
            RaiseConnectionPropChanged();

            // The watchdog is not awaited. With a 10-second timeout, no callback, and conn still
            // current, conn is torn down, _connection becomes null, and the check below then
            // completes the task with false.
            _ = Task.Run(async () =>
                {
                    await Task.Delay(timeout);
                    // If conn reached Connected just as the timer fired, it is kept and the task
                    // waits for OnConnected to complete it.
                    if (!tcs.Task.IsCompleted && _connection == conn &&
                        conn.ConnectionState != (int)ConnectionState.Connected)
                    {
                        conn.Cancel();
                        conn.Disconnect();
                        conn.Dispose();

                        _connection = null;
                        RaiseConnectionPropChanged();
                    }

                    // An attempt that timed out or was replaced by a newer one returns false.
                    if (_connection != conn)
                    {
                        tcs.TrySetResult(false);
                    }
                });

            return tcs.Task;
        }

        /// <summary>
        /// Runs on the thread pool and does nothing unless connected, so a pending attempt is left
        /// running. If Disconnect throws, finally still disposes and clears _connection, the
        /// returned task faults, and no change notification is raised.
        /// </summary>
        public Task Disconnect()
        {
            return Task.Run(() =>
            {
                if (!IsConnected)
                {
                    return;
                }
                try
                {
                    _connection!.Disconnect();
                }
                finally
                {
                    _connection?.Dispose();
                    _connection = null;
                }
                RaiseConnectionPropChanged();
            });
        }

        public Task Send(byte[] buffer, int offset, int count)
        {
            // Not connected yields a faulted task rather than a thrown exception.
            if (!IsConnected) return Task.FromException(new NotConnectedException("cannot send while disconnected"));
            // A partial range is copied out: with 10 bytes, offset 2 and count 4, bytes 2 to 5
            // form a new 4-byte array.
            if (offset != 0 || count != buffer.Length)
            {
                var slice = new byte[count];
                Array.Copy(buffer, offset, slice, 0, count);
                buffer = slice;
            }

            _connection!.Transmit(buffer);
            // Completes once Transmit returns. Delivery is reported separately through
            // DataTransmitted.
            return Task.CompletedTask;
        }

        public Task<bool> TryReconnect()
        {
            try
            {
                // Reconnecting always uses a fixed 60-second timeout.
                return Connect(TimeSpan.FromSeconds(60));
            }
            catch
            {
                IoC.Get<ILogger>().LogError("Can't reconnect!");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Hash and equality use only Address, so two wrappers around the same peripheral compare
        /// equal.
        /// </summary>
        public override int GetHashCode()
        {
            return Address.GetHashCode();
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as IBluetoothDevice);
        }

        public bool Equals(IBluetoothDevice? other)
        {
            if (other is null)
            {
                return false;
            }

            return this.Address == other.Address;
        }

        public event EventHandler? DataTransmitted;
        public event EventHandler<byte[]>? DataReceived;
        public void Dispose()
        {
            // Starts Disconnect without waiting for it.
            _ = Disconnect();
        }


        public event PropertyChangedEventHandler? PropertyChanged;
        private void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void OnDataTransmitted()
        {
            DataTransmitted?.Invoke(this, EventArgs.Empty);
        }

        public void OnDataReceived(byte[] e)
        {
            DataReceived?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object so it can be passed to the Java connection API. Each instance
    /// belongs to one attempt's task.
    /// </summary>
    class ConnectionCallBack : Java.Lang.Object, ITIOConnectionCallback
    {
        private readonly TaskCompletionSource<bool> _connectionTask;
        private readonly Action _onConnectionChanged;
        private readonly BluetoothDevice _device;

        public ConnectionCallBack(TaskCompletionSource<bool> connectionTask, Action onConnectionChanged, BluetoothDevice device)
        {
            _connectionTask = connectionTask;
            _onConnectionChanged = onConnectionChanged;
            _device = device;
        }

        public void OnConnected(ITIOConnection p0)
        {
            // TrySetResult keeps any result the watchdog already set, since the first result wins.
            _connectionTask.TrySetResult(true);
            _onConnectionChanged();
        }

        public void OnConnectFailed(ITIOConnection p0, string p1)
        {
            IoC.Get<ILogger>().LogWarning("Could not connect to bluetooth device: " + p1);
            _connectionTask.TrySetResult(false);
            _onConnectionChanged();
        }

        public void OnDataReceived(ITIOConnection p0, byte[] p1)
        {
            IoC.Get<ILogger>().LogInformation($"data received: {p1?.Length}");
            _device.OnDataReceived(p1);
        }

        public void OnDataTransmitted(ITIOConnection p0, int p1, int p2)
        {
            IoC.Get<ILogger>().LogInformation($"data transmitted ({p1}, {p2})");
            _device.OnDataTransmitted();
        }

        public void OnDisconnected(ITIOConnection p0, string p1)
        {
            IoC.Get<ILogger>().LogInformation("disconnected: " + p1);
            // Leaves the task untouched and only refreshes the connection flags.
            _onConnectionChanged();
        }

        public void OnLocalUARTMtuSizeUpdated(ITIOConnection p0, int p1)
        {
            IoC.Get<ILogger>().LogInformation($"local UART MTU size updated: {p1}");
        }

        public void OnReadRemoteRssi(ITIOConnection p0, int p1, int p2)
        {
            IoC.Get<ILogger>().LogInformation($"RSSI: {p1}, {p2}");
            // Only p1 becomes the device's RSSI; p2 is just logged.
            _device.RSSI = p1;
        }

        public void OnRemoteUARTMtuSizeUpdated(ITIOConnection p0, int p1)
        {
            IoC.Get<ILogger>().LogInformation($"remote UART MTU size updated: {p1}");
        }
    }
}
