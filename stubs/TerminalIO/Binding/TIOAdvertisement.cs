// Stand-in for the TerminalIO library's TIOAdvertisement (the advertisement a peripheral was found with); compiled into the binding's TerminalIO.Droid.
namespace Com.Jalvemex.Terminalio
{
    public class TIOAdvertisement : Java.Lang.Object
    {
        public TIOAdvertisement(int rssi)
        {
            Rssi = rssi;
        }

        /// <summary>
        /// Signal strength in dBm when the advertisement was received.
        /// </summary>
        public int Rssi { get; }
    }
}
