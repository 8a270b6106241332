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
        (int length, byte[] data) CreateRDTableTelegram(ushort index);

        (int length, byte[] data) CreateWRTableTelegram(ushort index, byte[] data);

        (int length, byte[] data) CreateWRRDTableTelegram(ushort index, byte[] data, bool read);

        /// <summary>
        /// Extracts the payload of a received telegram of the given size.
        /// </summary>
        byte[] ReadTelegram(int size, byte[] data);
    }
}
