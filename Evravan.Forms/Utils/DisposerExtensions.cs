/*
 * Extension methods that hand a disposable to an owner (a disposer, a serial or composite
 * disposable, a collection or a cancellation) and return the same instance, so the call can end a
 * fluent chain such as a subscription. The Combine overloads instead build one new disposable that
 * tears down several resources or runs cleanup actions in a set order.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Evravan.Forms.Utils
{
    public static class DisposerExtensions
    {
        public static T DependsOn<T>(this T disposable, IDisposer disposer) where T : IDisposable
        {
            disposer.DisposeMeToo(disposable);
            return disposable;
        }

        public static T DependsOn<T>(this T disposable, SerialDisposable serialDisposable) where T : IDisposable
        {
            // Assigning a new value to a SerialDisposable disposes the one it held before, so only
            // the latest disposable stays alive.
            serialDisposable.Disposable = disposable;
            return disposable;
        }
        public static T DependsOn<T>(this T disposable, ICollection<IDisposable> disposableCollection) where T : IDisposable
        {
            disposableCollection.Add(disposable);
            return disposable;
        }

        /// <summary>
        /// Adds the disposable to the CompositeDisposable, which disposes it together with the rest.
        /// </summary>
        public static T DisposeWith<T>(this T disposable, CompositeDisposable compositeDisposable) where T : IDisposable
        {
            // CompositeDisposable implements ICollection<IDisposable>, so this resolves to the
            // collection overload and simply adds it.
            return disposable.DependsOn(compositeDisposable);
        }

        public static T DependsOn<T>(this T disposable, CancellationDisposable cancellationDisposable) where T : IDisposable
        {
            // Disposes when the token is cancelled; if cancellation has already happened, Register
            // runs the callback at once.
            cancellationDisposable.Token.Register(() => disposable.Dispose());
            return disposable;
        }

        public static T DependsOn<T>(this T disposable, IAdvancedDisposer disposer, object key)
        where T : IDisposable
        {
            disposer.KeepOnlyOne(disposable, key);
            return disposable;
        }

        public static IDisposable Combine(this IDisposable disposable, params IDisposable[] others)
        {
            // Disposes the receiver first, then each other item in array order, skipping nulls;
            // Disposable.Create runs this only on the first Dispose.
            return Disposable.Create(() =>
            {
                disposable?.Dispose();
                foreach (var d in others)
                {
                    if (d == null) continue;
                    d.Dispose();
                }
            });
        }

        public static IDisposable Combine(this IDisposable disposable, params Action[] doOnDispose)
        {
            // The actions run in order after the receiver has been disposed, since they are
            // wrapped as the last item of the combination.
            return disposable.Combine(Disposable.Create(() =>
            {
                foreach (var d in doOnDispose)
                {
                    d.Invoke();
                }
            }));
        }
    }
}
