// Stand-in for the app package on a phone: where this machine keeps the app's assets, manifest and files folders.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.App
{
    /// <summary>
    /// The app's Assets folder and Properties/AndroidManifest.xml are read from the program's output
    /// folder (AppContext.BaseDirectory), where the Android head's project copies them. The app's
    /// files folder is $EVRAVAN_FILES (default ~/.evravan/files) and its external files folder
    /// $EVRAVAN_EXTERNAL_FILES (default ~/.evravan/files-external); both are made on first use.
    /// </summary>
    internal static class AppFiles
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private static XElement _manifest;

        public static string AssetsDir => Path.Combine(AppContext.BaseDirectory, "Assets");

        public static string PackageName => (string)Manifest.Attribute("package");

        public static string VersionName => (string)Manifest.Attribute(AndroidNs + "versionName");

        public static string FilesDir => Folder("EVRAVAN_FILES", "files");

        public static string ExternalFilesDir => Folder("EVRAVAN_EXTERNAL_FILES", "files-external");

        private static XElement Manifest =>
            _manifest ??= XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;

        private static string Folder(string variable, string defaultName)
        {
            var path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".evravan", defaultName);
            }
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
