using System;
using System.IO;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Scrambles the data file content: every byte is XORed with a keystream that depends on the
    /// mask. XOR with the same keystream undoes itself, so calling Scramble again with the same mask
    /// gives the original bytes back. This is an encoding, not encryption.
    /// <para>
    /// Keystream: a 32-bit xorshift generator (shifts 13, 17, 5) started from the mask's seed; for
    /// each byte the state is advanced once and its top 8 bits are the key byte.
    /// </para>
    /// </summary>
    public class ScrambleService : IScrambleService
    {
        /// <summary>
        /// Reads inStream from its current position to the end and leaves it open. The result is a
        /// new MemoryStream at position 0 that the caller owns.
        /// </summary>
        public Stream Scramble(Stream inStream, ScrambleMask mask)
        {
            if (inStream == null) throw new ArgumentNullException(nameof(inStream));

            var state = Seed(mask);
            var result = new MemoryStream();
            var buffer = new byte[16 * 1024];
            int read;
            while ((read = inStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (var i = 0; i < read; i++)
                {
                    state ^= state << 13;
                    state ^= state >> 17;
                    state ^= state << 5;
                    buffer[i] ^= (byte)(state >> 24);
                }
                result.Write(buffer, 0, read);
            }

            result.Seek(0, SeekOrigin.Begin);
            return result;
        }

        /// <summary>
        /// One fixed, non-zero seed per mask. The values are part of the file format: changing one
        /// makes files written with that mask unreadable.
        /// </summary>
        private static uint Seed(ScrambleMask mask)
        {
            switch (mask)
            {
                case ScrambleMask.KI: return 0x9E3779B9;
                case ScrambleMask.KM: return 0x85EBCA6B;
                case ScrambleMask.U2: return 0xC2B2AE35;
                case ScrambleMask.KS: return 0x27D4EB2F;
                case ScrambleMask.KV: return 0x165667B1;
                default: throw new ArgumentOutOfRangeException(nameof(mask), mask, "Unknown scramble mask.");
            }
        }
    }
}
