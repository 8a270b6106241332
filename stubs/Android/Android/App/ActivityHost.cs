// Host helper with no Android counterpart: starts an activity on this machine as Android starts it on a phone.
using Android.Content;
using Android.OS;

namespace Android.App
{
    public static class ActivityHost
    {
        /// <summary>
        /// Makes the calling thread the main thread (Looper.PrepareMainLooper), creates the activity
        /// with the given intent and calls its OnCreate and OnStart, as Android does for a launcher
        /// intent (Intent.ActionMain) or a VIEW intent that carries a file Uri. Afterwards the host
        /// runs the main loop on this thread: Looper.Loop(), or Looper.MainLooper.RunUntilIdle() /
        /// RunUntil(condition, timeout).
        /// </summary>
        public static T Start<T>(Intent intent) where T : Activity, new()
        {
            Looper.PrepareMainLooper();
            var activity = new T { Intent = intent };
            activity.PerformCreate(null);
            activity.PerformStart();
            return activity;
        }
    }
}
