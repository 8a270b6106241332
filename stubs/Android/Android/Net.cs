// Stand-in for Mono.Android's Android.Net.Uri: scheme and path of a file or content Uri.
using System.Linq;
using Android.OS;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
            var uri = new System.Uri(text);
            Scheme = uri.Scheme;
            Path = System.Uri.UnescapeDataString(uri.AbsolutePath);
        }

        public string Scheme { get; }

        /// <summary>
        /// The decoded path, e.g. "/home/me/a b.vsdplus" for "file:///home/me/a%20b.vsdplus".
        /// </summary>
        public string Path { get; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => ForPath("file", "", file.AbsolutePath);

        public override string ToString() => _text;

        internal static Uri ForPath(string scheme, string authority, string path) =>
            new Uri(scheme + "://" + authority + string.Join("/", path.Split('/').Select(System.Uri.EscapeDataString)));
    }
}
