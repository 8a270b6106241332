// Stand-in for AndroidX (AppCompat, Core, SplashScreen): every permission is granted, FileProvider Uris carry the file's path, the splash screen is a no-op.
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
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;

        /// <summary>
        /// The user grants every permission: the answer is posted back on the main loop.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = permissions.Select(x => Permission.Granted).ToArray();
            new Handler(Looper.MainLooper).Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;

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
