// Stand-in for AndroidX (AppCompat, Core, SplashScreen): every permission is granted, at once or (EVRAVAN_PERMISSIONS_MISSING) when asked for, FileProvider Uris carry the file's path, the splash screen is a no-op.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        private static bool _requesting;

        /// <summary>The permissions the user has granted on request.</summary>
        internal static readonly HashSet<string> Granted = new HashSet<string>();

        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;

        /// <summary>
        /// The user grants every permission: the answer is posted back on the main loop. As on
        /// Android, a request made while another is open is answered at once with empty arrays.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            if (_requesting)
            {
                activity.OnRequestPermissionsResult(requestCode, new string[0], new Permission[0]);
                return;
            }
            _requesting = true;
            var results = permissions.Select(x => Permission.Granted).ToArray();
            new Handler(Looper.MainLooper).Post(() =>
            {
                _requesting = false;
                Granted.UnionWith(permissions);
                activity.OnRequestPermissionsResult(requestCode, permissions, results);
            });
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// With the environment variable EVRAVAN_PERMISSIONS_MISSING set a permission is granted
        /// only once the app has asked for it.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) =>
            System.Environment.GetEnvironmentVariable("EVRAVAN_PERMISSIONS_MISSING") == null || App.ActivityCompat.Granted.Contains(permission)
                ? Permission.Granted
                : Permission.Denied;

        /// <summary>
        /// Drawables are only loaded by renderers, which the stand-in does not run.
        /// </summary>
        public static Drawable GetDrawable(Context context, int id) =>
            throw new System.NotSupportedException("The Android stand-in loads no drawables.");
    }

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// A content Uri of the given authority whose path is the file's full path.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.ForPath("content", authority, file.AbsolutePath);
    }
}

namespace AndroidX.Core.SplashScreen
{
    public sealed class SplashScreen : Java.Lang.Object
    {
        private SplashScreen()
        {
        }

        /// <summary>
        /// There is no screen to show a splash on.
        /// </summary>
        public static SplashScreen InstallSplashScreen(Activity activity) => new SplashScreen();
    }
}
