/*
 * Builds and parses table telegrams by passing fixed 250-byte buffers to SPF.ProtocolHelper and
 * returning what it writes back. Each method passes a one-element byte array and reads its first
 * byte after the call as the telegram or payload length.
 */
using System;
using Evravan.Forms.Services;

namespace Evravan.Forms.Droid.Services
{
    public class DroidTelegramService : ITelegramService
    {
        public (int size, byte[] data) CreateRDTableTelegram(ushort index)
        {
            var size = new byte[1];
            var telegram = new byte[250];

            SPF.ProtocolHelper.CreateRDTableTelegram(index, size, telegram);

            return (size[0], telegram);
        }

        public (int size, byte[] data) CreateWRRDTableTelegram(ushort index, byte[] data, bool read)
        {
            var size = new byte[1];
            var telegram = new byte[250];
            // The payload goes in first and the size byte starts as its length; data over 250
            // bytes makes Array.Copy throw.
            Array.Copy(data, telegram, data.Length);
            size[0] = Convert.ToByte(data.Length);

            SPF.ProtocolHelper.WR_RD_Table(index, Convert.ToByte(read ? 1 : 0), size, telegram);

            return (size[0], telegram);
        }

        public (int size, byte[] data) CreateWRTableTelegram(ushort index, byte[] data)
        {
            var size = new byte[1];
            var telegram = new byte[250];
            var dataLength = new[] {Convert.ToByte(data.Length)};

            SPF.ProtocolHelper.CreateWRTableTelegram(index, dataLength, data, size, telegram);

            return (size[0], telegram);
        }

        public byte[] ReadTelegram(int size, byte[] data)
        {
            var received = new byte[1];
            var telegram = new byte[250];
            var dataLength = new[] {Convert.ToByte(size)};
            SPF.ProtocolHelper.ReadTelegram(dataLength, data, received, telegram);

            // Only the first received[0] bytes are returned; for example, 12 yields a 12-byte
            // array.
            var respData = new byte[received[0]];
            Array.Copy(telegram, respData, received[0]);

            return respData;
        }
    }
}
