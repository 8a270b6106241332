/*
 * Runs Rx scheduled work on the Android main thread through a Handler bound to the main looper.
 * Immediate work runs at once when already on the main thread and is posted otherwise; timed work
 * is always posted with a delay. Each returned disposable sets a cancel flag that is checked
 * before the work runs, and also disposes whatever the work returned.
 */
using Android.OS;
using Android.Runtime;
using Evravan.Forms.Utils;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;

namespace Evravan.Forms.Droid.Utils
{
    public class DroidMainThreadScheduler : IMainThreadScheduler
    {
        static DroidMainThreadScheduler _instance;

        /// <summary>
        /// Created lazily on first use; the stored thread id is the main looper's thread.
        /// </summary>
        public static DroidMainThreadScheduler Instance => _instance ?? (_instance = new DroidMainThreadScheduler(new Handler(Looper.MainLooper), Looper.MainLooper.Thread.Id));

        Handler handler;
        long looperId;

        DroidMainThreadScheduler(Handler handler, long? threadIdAssociatedWithHandler)
        {
            this.handler = handler;
            looperId = threadIdAssociatedWithHandler ?? -1;
        }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            var isCancelled = false;
            var innerDisp = new SerialDisposable { Disposable = Disposable.Empty };

            // An id of zero or less never matches, so every call is then posted.
            if (looperId > 0 && looperId == Java.Lang.Thread.CurrentThread().Id)
                return action(this, state);

            handler.Post(() =>
            {
                if (isCancelled)
                    return;

                innerDisp.Disposable = action(this, state);
            });

            return new CompositeDisposable(Disposable.Create(() => isCancelled = true), innerDisp);

        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var isCancelled = false;
            var innerDisp = new SerialDisposable { Disposable = Disposable.Empty };

            // The delay is in whole milliseconds: 1.5 s is 15,000,000 ticks / 10,000 = 1500, and
            // sub-millisecond parts are dropped.
            handler.PostDelayed(() =>
            {
                if (isCancelled)
                    return;

                innerDisp.Disposable = action(this, state);
            }, dueTime.Ticks / TimeSpan.TicksPerMillisecond);

            return new CompositeDisposable(Disposable.Create(() => isCancelled = true), innerDisp);
        }


        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var now = Now;
            // A due time at or before now runs as immediate work.
            return dueTime <= now
                    ? Schedule(state, action)
                    : Schedule(state, dueTime - now, action);
        }

        public DateTimeOffset Now => DateTimeOffset.Now;
    }}
