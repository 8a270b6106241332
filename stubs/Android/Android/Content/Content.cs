// Stand-in for Mono.Android's Android.Content: Context (system services, assets, package, files folders), Intent, ClipData and ContentResolver.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Content.PM;
using Android.Content.Res;
using Android.Locations;
using Android.OS;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";
        public const string LocationService = "location";

        public AssetManager Assets { get; } = new AssetManager();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Resources Resources { get; } = new Resources();

        public PackageManager PackageManager { get; } = new PackageManager();

        public string PackageName => AppFiles.PackageName;

        public Java.IO.File FilesDir => new Java.IO.File(AppFiles.FilesDir);

        /// <summary>
        /// The type argument is ignored and the same folder is returned for every type, whereas
        /// Android returns a subfolder named after the type, such as Pictures, when type is not
        /// null.
        /// </summary>
        public Java.IO.File GetExternalFilesDir(string type) => new Java.IO.File(AppFiles.ExternalFilesDir);

        /// <summary>
        /// The phone has Bluetooth, location and a keyboard; other services are absent (null).
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case BluetoothService: return new BluetoothManager();
                case LocationService: return new LocationManager();
                case "input_method": return new InputMethodManager();
                default: return null;
            }
        }
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionRun = "android.intent.action.RUN";
        public const string ActionSearch = "android.intent.action.SEARCH";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";

        private readonly List<KeyValuePair<string, object>> _extras = new List<KeyValuePair<string, object>>();
        private string _type;

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }

        public Android.Net.Uri Data { get; }

        public ClipData ClipData { get; set; }

        public Intent SetType(string type)
        {
            _type = type;
            return this;
        }

        public Intent PutExtra(string name, string value) => AddExtra(name, value);

        public Intent PutExtra(string name, string[] value) => AddExtra(name, value);

        public Intent PutExtra(string name, IParcelable value) => AddExtra(name, value);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent("android.intent.action.CHOOSER")
                .AddExtra("android.intent.extra.INTENT", target)
                .AddExtra("android.intent.extra.TITLE", title);

        /// <summary>
        /// Action, data, type and extras, e.g. "Intent { act=android.intent.action.SEND
        /// typ=message/rfc822 extras={android.intent.extra.SUBJECT=...} }".
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string> { "act=" + Action };
            if (Data != null) parts.Add("dat=" + Data);
            if (_type != null) parts.Add("typ=" + _type);
            if (_extras.Count > 0)
            {
                parts.Add("extras={" + string.Join(", ", _extras.Select(x => x.Key + "=" + Format(x.Value))) + "}");
            }
            return "Intent { " + string.Join(" ", parts) + " }";
        }

        private static string Format(object value) => value is string[] values ? "[" + string.Join(", ", values) + "]" : value?.ToString();

        private Intent AddExtra(string name, object value)
        {
            // Each call appends another pair, so putting the same name twice keeps both and
            // ToString lists both, unlike Android, where the later value replaces the earlier one.
            _extras.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }
    }

    public class ClipData : Java.Lang.Object
    {
        private readonly List<Item> _items;

        /// <summary>
        /// The label and MIME types are dropped in this stub, whereas Android keeps them in the
        /// clip's description.
        /// </summary>
        public ClipData(string label, string[] mimeTypes, Item item)
        {
            _items = new List<Item> { item };
        }

        public Item GetItemAt(int index) => _items[index];

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
        }
    }

    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// Opens the file a Uri names: file Uris and the content Uris of this stand-in's FileProvider
        /// both carry the file's full path.
        /// </summary>
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        /// <summary>
        /// Opens a file of the app's Assets folder, e.g. "Text/multilang.apptexts.csv".
        /// </summary>
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppFiles.AssetsDir, fileName));
    }

    public class Resources : Java.Lang.Object
    {
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    [System.Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    /// <summary>
    /// GetPackageInfo ignores both arguments and always gives this app's version, whereas Android
    /// throws NameNotFoundException for a package that is not installed.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The version is android:versionName of the app's AndroidManifest.xml.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            new PackageInfo { VersionName = AppFiles.VersionName };
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }
}
