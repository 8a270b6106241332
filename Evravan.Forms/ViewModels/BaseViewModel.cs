/*
 * Base view model that ties Prism navigation to the lifetime of reactive subscriptions.
 * OnNavigatedTo runs the subclass's StartAsync, and OnNavigatedFrom clears the Visibility group.
 * Dispose or Destroy release the keyed slots, Visibility and Life in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using Prism.Common;
using Prism.Mvvm;
using Prism.Navigation;

namespace Evravan.Forms.ViewModels
{
    public abstract class BaseViewModel : BindableBase,IAdvancedDisposer, INavigationAware, IDestructible
    {
        protected BaseViewModel()
        {
        }

        public abstract Task StartAsync(INavigationParameters parametes);
        
        /// <summary>
        /// Life holds disposables kept until the view model is disposed; Visibility holds ones
        /// released each time the page is navigated away from.
        /// </summary>
        protected readonly CompositeDisposable Life = new CompositeDisposable();
        protected readonly CompositeDisposable Visibility = new CompositeDisposable();
        /// <summary>
        /// One SerialDisposable per string key; assigning a new disposable to a slot disposes the
        /// one it held.
        /// </summary>
        private readonly Dictionary<string, SerialDisposable> _keepOnlyOneDisposables = new Dictionary<string, SerialDisposable>();

        ~BaseViewModel()
        {
            Dispose();
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
            Visibility.Clear();
        }

        /// <summary>
        /// An exception from StartAsync is logged at debug level and then rethrown.
        /// </summary>
        public virtual async void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                await StartAsync(parameters);
            }
            catch (Exception e)
            {
                IoC.Get<ILogger>().LogDebug($"{GetType().Name} throw {e} (╯°□°）╯︵ ┻━┻");
                throw;
            }
        }

        public virtual void OnNavigatingTo(INavigationParameters parameters) { }

        public virtual void Dispose()
        {
            // Checking Life makes a second call, such as the finalizer after Destroy, return
            // without disposing again.
            if (Life.IsDisposed) return;
            Dispose(_keepOnlyOneDisposables.Select(x => x.Key).ToArray());
            _keepOnlyOneDisposables.Clear();
            Visibility.Dispose();
            Life.Dispose();
        }

        public virtual void Dispose(params object[] keysOfSerialDisposable)
        {
            foreach (var key in keysOfSerialDisposable)
            {
                using (Locker.Lock(_keepOnlyOneDisposables))
                {
                    if(_keepOnlyOneDisposables.ContainsKey(key.ToString()))
                        _keepOnlyOneDisposables[key.ToString()].Disposable = null;
                }
            }
        }

        public virtual void DisposeMeToo(IDisposable disposable)
        {
            Life.Add(disposable);
        }

        public virtual void KeepOnlyOne(IDisposable disposable, object key)
        {
            using (Locker.Lock(_keepOnlyOneDisposables))
            {
                // Keys are compared by ToString, so two objects with the same text share a slot;
                // the new disposable replaces and disposes any earlier one under that key.
                if (!_keepOnlyOneDisposables.ContainsKey(key.ToString()))
                    _keepOnlyOneDisposables.Add(key.ToString(),new SerialDisposable().DependsOn(Life));

                _keepOnlyOneDisposables[key.ToString()].Disposable = disposable;    
            }
        }

        public virtual void Destroy()
        {
            Dispose();
            IoC.Get<ILogger>().LogDebug($"{GetType().Name} destoryed");
        }
        public virtual void OnAppearing()
        {
            
        }
    }
}
