/*
 * Provides a forward-only reader over a window of a byte array, which the model constructors use
 * to decode records. GetReader builds a DataReader from a start offset and a byte count, and the
 * constructor checks once that the window fits the array. Each Read method decodes at StartIndex +
 * Index with BitConverter in machine byte order and advances Index by the value's size. Successive
 * calls must therefore follow the record's field order.
 */
using System;

namespace Evravan.Forms.Models
{
    public static class ParsingUtils
    {
        public static DataReader GetReader(this byte[] data, int startIndex = 0, int count = -1)
        {
            // A negative count stands for the whole array length, which passes the range check
            // only when startIndex is 0.
            return new DataReader(data, startIndex, count < 0 ? data.Length : count);
        }
    }

    public class DataReader
    {
        private byte[] _data;

        /// <summary>
        /// Offset of the next read, relative to StartIndex; it starts at 0 and only grows.
        /// </summary>
        public int Index { get; private set; }
        public int StartIndex { get; }
        public int Count { get; }

        public DataReader(byte[] data, int startIndex, int count)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The window is checked only here; e.g. a 16-byte array with startIndex 4 and count 16
            // fails.
            if (data.Length - startIndex < count)
            {
                throw new ArgumentOutOfRangeException("data",
                    $"data array does contain only [0 - {data.Length - 1}] elements but you want [{startIndex} - {startIndex + count}]");
            }

            _data = data;

            StartIndex = startIndex;
            Count = count;
        }

        /// <summary>
        /// Moves past bytes without decoding them; no bounds check happens until the next read.
        /// </summary>
        public void SkipBytes(int count)
        {
            Index += count;
        }

        /// <summary>
        /// Reads are bounded by the array, not by Count: reading past the window still succeeds
        /// while bytes remain in the array.
        /// </summary>
        public uint ReadUInt32()
        {
            var ret = BitConverter.ToUInt32(_data, StartIndex + Index);
            Index += 4;
            return ret;
        }

        public int ReadInt32()
        {
            var ret = BitConverter.ToInt32(_data, StartIndex + Index);
            Index += 4;
            return ret;
        }

        public ushort ReadUInt16()
        {
            var ret = BitConverter.ToUInt16(_data, StartIndex + Index);
            Index += 2;
            return ret;
        }

        public short ReadInt16()
        {
            var ret = BitConverter.ToInt16(_data, StartIndex + Index);
            Index += 2;
            return ret;
        }

        public float ReadFloat()
        {
            var ret = BitConverter.ToSingle(_data, StartIndex + Index);
            Index += 4;
            return ret;
        }

        public double ReadDouble()
        {
            var ret = BitConverter.ToDouble(_data, StartIndex + Index);
            Index += 8;
            return ret;
        }

        public byte ReadByte()
        {
            // The post-increment returns the byte at the current offset and then moves one byte
            // forward.
            return _data[StartIndex + Index++];
        }

        public byte[] ReadBytes(byte[] dest, int startIndex = 0, int count = -1)
        {
            // A negative count copies enough bytes to fill dest from its startIndex on, and dest
            // itself is returned.
            count = count < 0 ? dest.Length : count;
            Array.Copy(_data, StartIndex + Index, dest, startIndex, count);
            Index += count;
            return dest;
        }
    }
}
