// Stand-in for Mono.Android's Android.App.Activity and its attributes: the lifecycle calls the app overrides, and activity results answered at once.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        /// <summary>
        /// No view has the focus: there is no screen.
        /// </summary>
        public View CurrentFocus => null;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>
        /// No other app runs here: the intent is printed and answered with Ok on the main loop.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Console.WriteLine($"[Android] StartActivityForResult(request {requestCode}): {intent}");
            new Handler(Looper.MainLooper).Post(() => OnActivityResult(requestCode, Result.Ok, null));
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformStart() => OnStart();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public ScreenOrientation ScreenOrientation { get; set; }
        public string Icon { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
        }

        public string[] Categories { get; set; }
        public string DataMimeType { get; set; }
        public string[] DataPathPatterns { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }
}
