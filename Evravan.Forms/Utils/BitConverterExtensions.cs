/*
 * Reads a 32-bit integer from a byte array at an offset, returning -1 instead of throwing when the
 * read fails.
 */
using System;

namespace Evravan.Forms.Utils
{
    public static class BitConverterExtensions
    {
        public static int ToInt32Safe(this byte[] data, int startIndex = 0)
        {
            try
            {
                return BitConverter.ToInt32(data, startIndex);
            }
            catch
            {
                return -1;
            }
        }
    }
}
