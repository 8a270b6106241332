/*
 * Reads the single byte at startIndex as an ApplType value; the bytes after it are ignored.
 */
using System;

namespace Evravan.Forms.Models
{
    public static class ApplTypeExtensions
    {
        public static ApplType ParseApplType(this byte[] data, int startIndex = 0)
        {
            return (ApplType)BitConverter.ToInt32(new byte[] { data[startIndex], 0, 0, 0 }, 0);
        }
    }
}
