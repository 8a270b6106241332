/*
 * Presents a Bluetooth device with no radio behind it: a fixed address and signal strength, a
 * settable name, and a connection flag that starts true and raises PropertyChanged whenever it is
 * set. Connect and TryReconnect complete at once with true, and Disconnect completes without
 * changing the flag.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Evravan.Forms.Services.FakeServices
{
    public class FakeBtDevice : IBluetoothDevice
    {
        /// <summary>
        /// Starts true, so the device reads as connected before Connect is ever called.
        /// </summary>
        private bool _isConnected = true;

        /// <summary>
        /// Returns true for any argument, so any two devices compare equal through this method.
        /// </summary>
        public bool Equals(IBluetoothDevice other)
        {
            return true;
        }

        public void Dispose()
        {
        }

        public string Name { get; set; } = "Demo";
        public string Address => "123-123-123";

        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                _isConnected = value;
                // CallerMemberName supplies "IsConnected" as the property name.
                RaisePropertyChanged();
            }
        }

        public bool IsConnecting => false;

        public int RSSI => -70;

        public Task<bool> Connect(TimeSpan timeout)
        {
            // Goes through the setter, so PropertyChanged fires even when the flag is already
            // true.
            IsConnected = true;
            return Task.FromResult(true);
        }

        public Task Disconnect()
        {
            return Task.FromResult(0);
        }

        public Task Send(byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException();
        }

        public Task<bool> TryReconnect()
        {
            return Task.FromResult(true);
        }

        public event EventHandler DataTransmitted;
        public event EventHandler<byte[]> DataReceived;
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void OnDataTransmitted()
        {
            // With no subscribers, nothing is raised.
            DataTransmitted?.Invoke(this, EventArgs.Empty);
        }

        public virtual void OnDataReceived(byte[] e)
        {
            DataReceived?.Invoke(this, e);
        }
    }
}
