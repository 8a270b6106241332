// Stand-in for Mono.Android's Java.IO.File and Java.Util.Locale: a path on this machine and the machine's language.
using System.Globalization;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            AbsolutePath = System.IO.Path.GetFullPath(pathname);
        }

        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private Locale(string language)
        {
            Language = language;
        }

        /// <summary>
        /// The language of this machine's current culture (two letters, e.g. "de").
        /// </summary>
        public static Locale Default => new Locale(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);

        public string Language { get; }
    }
}
