using System;
using System.IO;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Writes and checks the data file header, which records the scramble mask of the content.
    /// <para>
    /// Layout (11 bytes, then the payload):
    /// <list type="table">
    /// <item><term>0..3</term><description>magic, ASCII "EVDR"</description></item>
    /// <item><term>4</term><description>format version, 1</description></item>
    /// <item><term>5</term><description>mask, (byte)ScrambleMask: KI=0, KM=1, U2=2, KS=3, KV=4</description></item>
    /// <item><term>6</term><description>mask check, the mask byte XOR 0xFF</description></item>
    /// <item><term>7..10</term><description>payload length in bytes, uint32 little-endian</description></item>
    /// </list>
    /// </para>
    /// A missing, short or broken header, or a payload whose length differs from the header, is
    /// refused with an InvalidDataException.
    /// </summary>
    public class HeaderService : IHeaderService
    {
        public const int HeaderLength = 11;
        public const byte FormatVersion = 1;
        private static readonly byte[] Magic = { (byte)'E', (byte)'V', (byte)'D', (byte)'R' };

        /// <summary>
        /// Reads inStream from its current position to the end and leaves it open. The result is a
        /// new MemoryStream at position 0 (header, then the payload) that the caller owns.
        /// </summary>
        public async Task<Stream> AddHeader(Stream inStream, ScrambleMask mask)
        {
            if (inStream == null) throw new ArgumentNullException(nameof(inStream));
            if (!Enum.IsDefined(typeof(ScrambleMask), mask))
                throw new ArgumentOutOfRangeException(nameof(mask), mask, "Unknown scramble mask.");

            using (var payload = new MemoryStream())
            {
                await inStream.CopyToAsync(payload).ConfigureAwait(false);

                var result = new MemoryStream(HeaderLength + (int)payload.Length);
                var header = new byte[HeaderLength];
                Array.Copy(Magic, header, Magic.Length);
                header[4] = FormatVersion;
                header[5] = (byte)mask;
                header[6] = (byte)(header[5] ^ 0xFF);
                WriteUInt32LittleEndian(header, 7, (uint)payload.Length);

                result.Write(header, 0, header.Length);
                payload.WriteTo(result);
                result.Seek(0, SeekOrigin.Begin);
                return result;
            }
        }

        /// <summary>
        /// Reads the header and the payload after it from the current position to the end; the
        /// input stays open. The returned payload stream is at position 0.
        /// </summary>
        public async Task<RemoveHeaderStream> RemoveHeader(Stream inStream)
        {
            if (inStream == null) throw new ArgumentNullException(nameof(inStream));

            var header = new byte[HeaderLength];
            var read = await ReadFullyAsync(inStream, header).ConfigureAwait(false);
            var mask = ParseHeader(header, read, out var payloadLength);

            var payload = new MemoryStream();
            await inStream.CopyToAsync(payload).ConfigureAwait(false);
            if (payload.Length != payloadLength)
            {
                var actualLength = payload.Length;
                payload.Dispose();
                throw new InvalidDataException(
                    $"Data file payload has {actualLength} bytes, the header says {payloadLength}.");
            }

            payload.Seek(0, SeekOrigin.Begin);
            return new RemoveHeaderStream(payload, mask);
        }

        /// <summary>
        /// Checks the header at the current position and returns its mask; the payload length is
        /// not checked here. A seekable stream is put back to where it was, a non-seekable one has
        /// lost the header bytes afterwards.
        /// </summary>
        public ScrambleMask GetMaskFromHeader(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));

            var start = stream.CanSeek ? stream.Position : (long?)null;
            try
            {
                var header = new byte[HeaderLength];
                var read = ReadFully(stream, header);
                return ParseHeader(header, read, out _);
            }
            finally
            {
                if (start.HasValue)
                    stream.Position = start.Value;
            }
        }

        private static ScrambleMask ParseHeader(byte[] header, int read, out uint payloadLength)
        {
            if (read < HeaderLength)
                throw new InvalidDataException($"Data file header missing: only {read} of {HeaderLength} header bytes.");

            for (var i = 0; i < Magic.Length; i++)
            {
                if (header[i] != Magic[i])
                    throw new InvalidDataException("Data file header missing: wrong magic bytes.");
            }

            if (header[4] != FormatVersion)
                throw new InvalidDataException($"Data file header version {header[4]} is not supported.");

            var maskByte = header[5];
            if ((byte)(maskByte ^ 0xFF) != header[6] || !Enum.IsDefined(typeof(ScrambleMask), (int)maskByte))
                throw new InvalidDataException("Data file header broken: invalid scramble mask.");

            payloadLength = (uint)(header[7] | header[8] << 8 | header[9] << 16 | header[10] << 24);
            return (ScrambleMask)maskByte;
        }

        private static void WriteUInt32LittleEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
        }

        private static async Task<int> ReadFullyAsync(Stream stream, byte[] buffer)
        {
            var total = 0;
            int read;
            while (total < buffer.Length
                   && (read = await stream.ReadAsync(buffer, total, buffer.Length - total).ConfigureAwait(false)) > 0)
                total += read;
            return total;
        }

        private static int ReadFully(Stream stream, byte[] buffer)
        {
            var total = 0;
            int read;
            while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
                total += read;
            return total;
        }

        /// <summary>
        /// The payload of a data file without its header, and the mask the header named. Disposing
        /// it disposes the payload stream.
        /// </summary>
        public sealed class RemoveHeaderStream : IDisposable
        {
            public RemoveHeaderStream(Stream stream, ScrambleMask mask)
            {
                Stream = stream ?? throw new ArgumentNullException(nameof(stream));
                Mask = mask;
            }

            /// <summary>
            /// The payload, still scrambled with Mask, at position 0.
            /// </summary>
            public Stream Stream { get; }

            public ScrambleMask Mask { get; }

            public void Dispose() => Stream.Dispose();
        }
    }
}
