using System.Text;

namespace Evravan.Forms.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// Replaces the escapes \n, \r, \t, \\, \" and \' with the characters they stand for.
        /// Any other backslash is kept as it is. Example: "a\\tb" gives "a", a tab, "b".
        /// </summary>
        public static string Unescape(string value)
        {
            var builder = new StringBuilder(value.Length);
            for (var i = 0; i < value.Length; i++)
            {
                var c = value[i];
                if (c != '\\' || i == value.Length - 1)
                {
                    builder.Append(c);
                    continue;
                }

                var next = value[++i];
                switch (next)
                {
                    case 'n':
                        builder.Append('\n');
                        break;
                    case 'r':
                        builder.Append('\r');
                        break;
                    case 't':
                        builder.Append('\t');
                        break;
                    case '\\':
                        builder.Append('\\');
                        break;
                    case '"':
                        builder.Append('"');
                        break;
                    case '\'':
                        builder.Append('\'');
                        break;
                    default:
                        builder.Append(c).Append(next);
                        break;
                }
            }

            return builder.ToString();
        }
    }
}
