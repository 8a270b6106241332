// Stand-in for the TerminalIO library's TIOConnection: a shell with no controller behind it yet, so each attempt fails.
using System;
using Android.OS;

namespace Com.Jalvemex.Terminalio
{
    /// <summary>
    /// States as the library reports them: 0 disconnected, 1 connecting, 2 connected,
    /// 3 disconnecting. No controller answers yet: the attempt starts connecting and is reported
    /// as failed on the main loop.
    /// </summary>
    public sealed class TIOConnection : Java.Lang.Object, ITIOConnection
    {
        private ITIOConnectionCallback _listener;

        internal TIOConnection(TIOPeripheral peripheral, ITIOConnectionCallback listener)
        {
            Peripheral = peripheral;
            _listener = listener;
            ConnectionState = 1;
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (ConnectionState != 1)
                {
                    return;
                }
                ConnectionState = 0;
                _listener?.OnConnectFailed(this, "no controller answers");
            });
        }

        public int ConnectionState { get; private set; }

        public int LocalMtuSize => 20;

        public int RemoteMtuSize => 20;

        public ITIOPeripheral Peripheral { get; }

        public void Cancel()
        {
            ConnectionState = 0;
        }

        public void Disconnect()
        {
            ConnectionState = 0;
        }

        public void ReadRemoteRssi(int p0)
        {
        }

        public void SetListener(ITIOConnectionCallback p0)
        {
            _listener = p0;
        }

        public void Transmit(byte[] p0)
        {
            throw new InvalidOperationException("not connected");
        }
    }
}
