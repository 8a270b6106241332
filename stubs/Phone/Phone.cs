// Stand-in for the phone: starts BootstrapActivity as Android does (a launcher intent, or a VIEW
// intent for a .vsdplus file) on a main thread of its own, and lets a user or a test use the app
// through the text screen.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Evravan.Forms.Droid;
using Xamarin.Forms;

namespace Evravan.Phone
{
    public class Phone
    {
        private static Thread _mainThread;

        public Screen Screen { get; } = new Screen();

        /// <summary>What was thrown on the main thread and not caught (an app crash on a phone).</summary>
        public static ConcurrentQueue<Exception> Crashes { get; } = new ConcurrentQueue<Exception>();

        /// <summary>
        /// Starts the app; a second call starts it again on the same main thread, as a new launch.
        /// </summary>
        public static Phone Start(string file = null)
        {
            var intent = file == null
                ? new Intent(Intent.ActionMain)
                : new Intent(Intent.ActionView, Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(file))));
            var phone = new Phone();
            if (_mainThread == null)
            {
                var started = new TaskCompletionSource<bool>();
                _mainThread = new Thread(() =>
                {
                    try
                    {
                        ActivityHost.Start<BootstrapActivity>(intent);
                        started.SetResult(true);
                    }
                    catch (Exception e)
                    {
                        started.SetException(e);
                        return;
                    }
                    while (true)
                    {
                        try
                        {
                            Looper.Loop();
                        }
                        catch (Exception e)
                        {
                            Crashes.Enqueue(e);
                            Console.Error.WriteLine(e);
                        }
                    }
                }) { IsBackground = true, Name = "main" };
                _mainThread.Start();
                started.Task.GetAwaiter().GetResult();
            }
            else
            {
                phone.OnMain(() => ActivityHost.Start<BootstrapActivity>(intent));
            }
            phone.WaitFor(() => Screen.Page != null, 10);
            return phone;
        }

        /// <summary>Runs the function on the main thread and gives its result.</summary>
        public T OnMain<T>(Func<T> function)
        {
            var done = new TaskCompletionSource<T>();
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void OnMain(Action action) => OnMain(() =>
        {
            action();
            return true;
        });

        public string Show() => OnMain(Screen.Render);

        public void Wait(double seconds) => Thread.Sleep(TimeSpan.FromSeconds(seconds));

        /// <summary>Waits until the condition (checked on the main thread) holds; false on time-out.</summary>
        public bool WaitFor(Func<bool> condition, double seconds = 10)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!OnMain(condition))
            {
                if (DateTime.UtcNow > deadline)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>Waits until the screen shows the text; false on time-out.</summary>
        public bool WaitFor(string text, double seconds = 10) =>
            WaitFor(() => Screen.Render().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0, seconds);

        /// <summary>
        /// Runs a typed command: tap TEXT, type FIELD VALUE, back, wait SECONDS. Gives a message
        /// when the command found nothing to act on, else null.
        /// </summary>
        public string Do(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 2);
            var argument = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0].ToLowerInvariant())
            {
                case "tap":
                    // Like a user, it waits a moment for what it wants to tap to be shown and ready.
                    return WaitFor(() => Screen.Tap(argument), 2) ? null : $"nothing to tap: {argument}";
                case "type":
                    var field = argument.Split(new[] { ' ' }, 2);
                    var value = field.Length > 1 ? field[1] : "";
                    return OnMain(() => Screen.Type(field[0], value)) ? null : $"no field: {field[0]}";
                case "back":
                    OnMain(Screen.Back);
                    return null;
                case "wait":
                    Wait(double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
                    return null;
                default:
                    return "commands: tap TEXT, type FIELD VALUE, back, wait SECONDS, quit";
            }
        }
    }
}
