// Stand-in for Mono.Android's Android.OS.Looper and Handler: the main thread's message loop, run by the host on the thread that starts the activity.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// The main looper: a queue of posted actions, each with the time it is due, run one after the
    /// other on the main thread. An exception thrown by an action leaves the queue intact and comes
    /// out of the call that ran it (Loop, RunUntilIdle or RunUntil), as an uncaught exception on
    /// the main thread would end an Android app.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        private readonly object _lock = new object();
        private readonly PriorityQueue<Action, (long due, long seq)> _queue = new PriorityQueue<Action, (long due, long seq)>();
        private long _seq;
        private int _threadId;
        private bool _quit;

        private Looper()
        {
        }

        public static Looper MainLooper { get; private set; }

        public Java.Lang.Thread Thread => new Java.Lang.Thread(_threadId);

        public bool IsCurrentThread => System.Environment.CurrentManagedThreadId == _threadId;

        /// <summary>
        /// Makes the calling thread the main thread: the one main looper of the process (made on the
        /// first call) is bound to it, and a SynchronizationContext that posts to the looper is
        /// installed on it. Calling it again from another thread moves the main thread there; the
        /// queued actions stay.
        /// </summary>
        public static void PrepareMainLooper()
        {
            MainLooper ??= new Looper();
            MainLooper._threadId = System.Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(MainLooper));
        }

        /// <summary>
        /// Runs the main looper's actions as they come due until Quit is called.
        /// </summary>
        public static void Loop()
        {
            var looper = MainLooper;
            looper.CheckThread();
            while (looper.Take(long.MaxValue, stopOnQuit: true) is Action action)
            {
                action();
            }
        }

        /// <summary>
        /// Makes Loop return once the action it runs now is done (at once if it is not running).
        /// </summary>
        public void Quit()
        {
            lock (_lock)
            {
                _quit = true;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Host helper: runs every action that is due now, including those they post, and returns
        /// how many ran. Actions posted with a delay that has not passed stay queued.
        /// </summary>
        public int RunUntilIdle()
        {
            CheckThread();
            var count = 0;
            while (Take(System.Environment.TickCount64, stopOnQuit: false) is Action action)
            {
                action();
                count++;
            }
            return count;
        }

        /// <summary>
        /// Host helper: runs actions as they come due (waiting for posts from other threads and for
        /// delayed actions) until the condition holds or the timeout has passed. The condition is
        /// checked on the main thread before the first action and after each one. Returns the last
        /// value of the condition.
        /// </summary>
        public bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            CheckThread();
            var deadline = System.Environment.TickCount64 + (long)timeout.TotalMilliseconds;
            while (!condition())
            {
                if (!(Take(deadline, stopOnQuit: false) is Action action))
                {
                    return condition();
                }
                action();
            }
            return true;
        }

        internal void Enqueue(Action action, long delayMillis)
        {
            lock (_lock)
            {
                _queue.Enqueue(action, (System.Environment.TickCount64 + System.Math.Max(0, delayMillis), _seq++));
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Takes the next due action, waiting until one is due, the deadline (a TickCount64 value)
        /// passes or, for Loop, Quit is called; null in the last two cases.
        /// </summary>
        private Action Take(long deadline, bool stopOnQuit)
        {
            lock (_lock)
            {
                while (true)
                {
                    if (stopOnQuit && _quit)
                    {
                        _quit = false;
                        return null;
                    }

                    var now = System.Environment.TickCount64;
                    var wakeAt = deadline;
                    if (_queue.TryPeek(out _, out var key))
                    {
                        if (key.due <= now)
                        {
                            return _queue.Dequeue();
                        }
                        wakeAt = System.Math.Min(wakeAt, key.due);
                    }

                    if (now >= deadline)
                    {
                        return null;
                    }

                    var wait = wakeAt - now;
                    Monitor.Wait(_lock, wait > int.MaxValue ? Timeout.Infinite : (int)wait);
                }
            }
        }

        private void CheckThread()
        {
            if (!IsCurrentThread)
            {
                throw new InvalidOperationException("The main looper runs only on the main thread (the thread that called PrepareMainLooper).");
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        public bool Post(Action action)
        {
            _looper.Enqueue(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Enqueue(action, delayMillis);
            return true;
        }
    }

    /// <summary>
    /// Sends await continuations on the main thread back to the main looper.
    /// </summary>
    internal sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper _looper;

        public LooperSynchronizationContext(Looper looper)
        {
            _looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state), 0);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread)
            {
                d(state);
                return;
            }

            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                _looper.Enqueue(() =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, 0);
                done.Wait();
            }
            error?.Throw();
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
