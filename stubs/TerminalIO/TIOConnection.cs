// Stand-in for the TerminalIO library's TIOConnection: a connection to the controller stand-in, reporting on the main loop.
using System;
using Android.OS;

namespace Com.Jalvemex.Terminalio
{
    /// <summary>
    /// States as the library reports them: 0 disconnected, 1 connecting, 2 connected,
    /// 3 disconnecting. The connection starts connecting and is reported connected on the main
    /// loop; each transmitted telegram is answered there by the controller behind it. With the
    /// environment variable EVRAVAN_CONTROLLER_UNREACHABLE set the controller is out of reach and
    /// the connection stays connecting.
    /// </summary>
    public sealed class TIOConnection : Java.Lang.Object, ITIOConnection
    {
        private readonly Controller _controller = new Controller();
        private readonly Handler _mainLoop = new Handler(Looper.MainLooper);
        private ITIOConnectionCallback _listener;

        internal TIOConnection(TIOPeripheral peripheral, ITIOConnectionCallback listener)
        {
            Peripheral = peripheral;
            _listener = listener;
            ConnectionState = 1;
            _mainLoop.Post(() =>
            {
                if (ConnectionState != 1 || System.Environment.GetEnvironmentVariable("EVRAVAN_CONTROLLER_UNREACHABLE") != null)
                {
                    return;
                }
                ConnectionState = 2;
                _listener?.OnConnected(this);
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

        /// <summary>
        /// Hands the telegram to the controller; on the main loop the transmission is reported,
        /// then the controller's reply is received.
        /// </summary>
        public void Transmit(byte[] p0)
        {
            if (ConnectionState != 2)
            {
                throw new InvalidOperationException("not connected");
            }
            _mainLoop.Post(() =>
            {
                var reply = _controller.Answer(p0);
                _listener?.OnDataTransmitted(this, p0.Length, p0.Length);
                _listener?.OnDataReceived(this, reply);
            });
        }
    }
}
