using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Evravan.Forms.Services;
using Microsoft.Extensions.Logging;

namespace Evravan.Forms.Utils
{
    /// <summary>
    /// Rx helpers. Schedule(observable, createOn), MergeButUpdateOnSubject and
    /// IgnoreWhileSelectMany are plain static methods, because callers that import this class with
    /// using static can call only those by name; the other helpers are extension methods.
    /// </summary>
    public static class ReactiveUtils
    {
        /// <summary>
        /// Subscribes on the scheduler chosen by createOn.
        /// </summary>
        public static IObservable<T> Schedule<T>(IObservable<T> observable, CreateOn createOn)
        {
            return observable.SubscribeOn(GetScheduler(createOn));
        }

        /// <summary>
        /// Subscribes on the scheduler chosen by createOn and, when nextOn is given, delivers the
        /// values on the scheduler chosen by nextOn.
        /// </summary>
        public static IObservable<T> Schedule<T>(this IObservable<T> observable, CreateOn createOn, NextOn? nextOn = null)
        {
            var scheduled = observable.SubscribeOn(GetScheduler(createOn));
            return nextOn.HasValue ? scheduled.Schedule(nextOn.Value) : scheduled;
        }

        /// <summary>
        /// Delivers the values on the scheduler chosen by nextOn.
        /// </summary>
        public static IObservable<T> Schedule<T>(this IObservable<T> observable, NextOn nextOn)
        {
            return observable.ObserveOn(GetScheduler(nextOn));
        }

        /// <summary>
        /// Values of the observable are pushed into the subject and reach subscribers through it,
        /// together with whatever else is pushed into the subject. Errors of the observable are
        /// passed on without ending the subject.
        /// </summary>
        public static IObservable<T> MergeButUpdateOnSubject<T>(ISubject<T> subject, IObservable<T> observable)
        {
            return subject.Merge(observable.Do(subject.OnNext).IgnoreElements());
        }

        /// <summary>
        /// Like SelectMany, but a value that arrives while the task of an earlier value is still
        /// running is dropped. The blocker is true while a task runs.
        /// </summary>
        public static IObservable<TResult> IgnoreWhileSelectMany<TSource, TResult>(IObservable<TSource> observable, Func<TSource, Task<TResult>> selector, StrongBox<bool> blocker)
        {
            return observable
                .Where(_ =>
                {
                    if (blocker.Value)
                        return false;
                    blocker.Value = true;
                    return true;
                })
                .SelectMany(async item =>
                {
                    try
                    {
                        return await selector(item);
                    }
                    finally
                    {
                        blocker.Value = false;
                    }
                });
        }

        /// <summary>
        /// Runs the action on every subscription, before subscribing to the observable.
        /// </summary>
        public static IObservable<T> Prepare<T>(this IObservable<T> observable, Action action)
        {
            return Observable.Defer(() =>
            {
                action();
                return observable;
            });
        }

        public static IObservable<T> DoError<T>(this IObservable<T> observable, Action<Exception> onError)
        {
            return observable.Do(_ => { }, onError);
        }

        public static IObservable<T> DoComplete<T>(this IObservable<T> observable, Action onCompleted)
        {
            return observable.Do(_ => { }, onCompleted);
        }

        public static IObservable<T> DoIf<T>(this IObservable<T> observable, Func<T, bool> predicate, Action<T> action)
        {
            return observable.Do(item =>
            {
                if (predicate(item))
                    action(item);
            });
        }

        public static IObservable<T> WhereNotNull<T>(this IObservable<T> observable) where T : class
        {
            return observable.Where(item => item != null);
        }

        public static IObservable<bool> WhereIsTrue(this IObservable<bool> observable)
        {
            return observable.Where(value => value);
        }

        public static IObservable<bool> WhereIsFalse(this IObservable<bool> observable)
        {
            return observable.Where(value => !value);
        }

        /// <summary>
        /// Passes values on until the first one that matches the predicate; that value is passed
        /// on too, then the sequence completes.
        /// </summary>
        public static IObservable<T> TakeUntilInclusive<T>(this IObservable<T> observable, Func<T, bool> predicate)
        {
            return observable.TakeUntil(predicate);
        }

        /// <summary>
        /// Logs an error with the ILogger from IoC and passes it on unchanged.
        /// </summary>
        public static IObservable<T> LogError<T>(this IObservable<T> observable)
        {
            return observable.DoError(e => IoC.Get<ILogger>().LogError(e, $"Observable of {typeof(T).Name} threw an error!"));
        }

        /// <summary>
        /// Collects values while the predicate holds. The first value that fails it ends the
        /// buffer, which is then emitted without that value. Example: 1 2 0 3 0 split at 0
        /// gives [1, 2] and [3].
        /// </summary>
        public static IObservable<IList<T>> BufferWhile<T>(this IObservable<T> observable, Func<T, bool> predicate)
        {
            return Observable.Create<IList<T>>(observer =>
            {
                var buffer = new List<T>();
                return observable.Subscribe(item =>
                {
                    if (predicate(item))
                    {
                        buffer.Add(item);
                        return;
                    }

                    observer.OnNext(buffer);
                    buffer = new List<T>();
                }, observer.OnError, observer.OnCompleted);
            });
        }

        /// <summary>
        /// Emits the new value of the property each time the source raises PropertyChanged for it.
        /// The current value is not emitted on subscription.
        /// </summary>
        public static IObservable<TProperty> OnPropertyChanges<TSource, TProperty>(this TSource source, Expression<Func<TSource, TProperty>> property)
            where TSource : INotifyPropertyChanged
        {
            var propertyName = ((MemberExpression)property.Body).Member.Name;
            var getValue = property.Compile();

            return Observable
                .FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    handler => source.PropertyChanged += handler,
                    handler => source.PropertyChanged -= handler)
                .Where(e => e.EventArgs.PropertyName == propertyName)
                .Select(_ => getValue(source));
        }

        private static IScheduler GetScheduler(CreateOn createOn)
        {
            var schedulerProvider = IoC.Get<ISchedulerProvider>();
            switch (createOn)
            {
                case CreateOn.TaskPool:
                    return schedulerProvider.TaskPool;
                case CreateOn.NewThread:
                    return schedulerProvider.NewThread;
                default:
                    throw new ArgumentOutOfRangeException(nameof(createOn));
            }
        }

        private static IScheduler GetScheduler(NextOn nextOn)
        {
            var schedulerProvider = IoC.Get<ISchedulerProvider>();
            switch (nextOn)
            {
                case NextOn.UI:
                    return schedulerProvider.Ui;
                case NextOn.TaskPool:
                    return schedulerProvider.TaskPool;
                case NextOn.NewThread:
                    return schedulerProvider.NewThread;
                default:
                    throw new ArgumentOutOfRangeException(nameof(nextOn));
            }
        }
    }
}
