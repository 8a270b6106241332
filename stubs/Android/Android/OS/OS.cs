// Stand-in for Mono.Android's Android.OS basics: Bundle, Build (a phone on Android 12), external storage state, IBinder, IParcelable.
namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        P = 28,
        S = 31
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.S;
        }
    }

    public static class Environment
    {
        /// <summary>
        /// The external files folder is a folder of this machine, always there and writable.
        /// </summary>
        public static string ExternalStorageState => "mounted";
    }

    public interface IBinder
    {
    }

    public interface IParcelable
    {
    }
}
