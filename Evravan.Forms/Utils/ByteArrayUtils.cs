/*
 * Formats the first count bytes as bracketed decimal values, for example bytes 1 and 255 with
 * count 2 give "[1][255]".
 */
namespace Evravan.Forms.Utils
{
    public static class ByteArrayUtils
    {
        public static string ToDebugString(this byte[] bytes, int count)
        {
            var result = "";
            // A count larger than the array length throws when the index runs past the end.
            for (int i = 0; i < count; i++)
                result += string.Format("[{0}]", bytes[i]);
            return result;
        }
    }
}
