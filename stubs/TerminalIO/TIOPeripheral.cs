// Stand-in for the TerminalIO library's TIOPeripheral: a found BLE peripheral with its name, address and last connection.
namespace Com.Jalvemex.Terminalio
{
    /// <summary>
    /// Holds a found peripheral's name, address and advertisement; each Connect replaces Connection
    /// with a new TIOConnection.
    /// </summary>
    public sealed class TIOPeripheral : Java.Lang.Object, ITIOPeripheral
    {
        private bool _shallBeSaved;

        internal TIOPeripheral(string name, string address, TIOAdvertisement advertisement)
        {
            Name = name;
            Address = address;
            Advertisement = advertisement;
        }

        public string Address { get; }

        public string Name { get; }

        public TIOAdvertisement Advertisement { get; }

        public ITIOConnection Connection { get; private set; }

        public int ConnectionState => Connection?.ConnectionState ?? 0;

        public Java.Lang.Object Tag { get; set; }

        public ITIOConnection Connect(ITIOConnectionCallback p0)
        {
            Connection = new TIOConnection(this, p0);
            return Connection;
        }

        public void SetShallBeSaved(bool p0)
        {
            _shallBeSaved = p0;
        }

        public bool ShallBeSaved() => _shallBeSaved;
    }
}
