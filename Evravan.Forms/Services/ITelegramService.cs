namespace Evravan.Forms.Services
{
    /// <summary>
    /// Builds and parses device telegrams. Create methods return the used length alongside the
    /// buffer.
    /// </summary>
    public interface ITelegramService
    {
        /// <summary>
        /// Creates a telegram based on a Index to request a data set.
        /// </summary>
        /// <param name="index">TAB Index ub HEX.</param>
        /// <returns></returns>
        (int size, byte[] data) CreateRDTableTelegram(ushort index);

        (int size, byte[] data) CreateWRTableTelegram(ushort tabIndex, byte[] data);

        (int size, byte[] data) CreateWRRDTableTelegram(ushort tabIndex, byte[] data, bool receiveData = false);

        /// <summary>
        /// Extracts the payload of a received telegram of the given size.
        /// </summary>
        byte[] ReadTelegram(int size, byte[] data);
    }
}
