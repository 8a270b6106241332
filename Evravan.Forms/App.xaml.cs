/*
 * Starts a Prism-based Xamarin.Forms app on a shared IoC container. The base class takes its
 * container from IoC.Singleton, and view models are resolved through that same container. After
 * the XAML loads, the navigation service is added to the container if it is missing, and the app
 * then navigates to "StartPage".
 */
using Evravan.Forms.Converters;
using Evravan.Forms.DataTemplateSelectors;
using Evravan.Forms.Pages;
using Microsoft.Extensions.Logging;
using Prism;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evravan.Forms.Views;
using Evravan.Forms.Views.Parametercells;

namespace Evravan.Forms
{
    public partial class App : PrismApplicationBase
    {
        public App(IPlatformInitializer initializer)
            : base(initializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension() => IoC.Singleton;

        protected override void OnInitialized()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exception)
            {
                // A XAML load failure is only logged, so startup still reaches navigation.
                IoC.Get<ILogger>().LogError(exception, "Can't initialize component!");
            }

            // Registering only when absent keeps any INavigationService already in the container.
            if (!IoC.Singleton.IsRegistered(typeof(INavigationService)))
            {
                IoC.SetSingleton(NavigationService);
            }

            // The task is not awaited, so OnInitialized returns before navigation finishes.
            NavigationService.NavigateAsync("StartPage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        protected override void ConfigureViewModelLocator()
        {
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, viewModelType) => IoC.Singleton.ResolveViewModelForView(view, viewModelType));
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnSleep()
        {
            base.OnSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// The page type's short name is the resolution key, so a LoginPage type resolves whatever
        /// is registered as "LoginPage".
        /// </summary>
        private Page Create<TPage>()
            where TPage : BasePage
            => (Page)IoC.Singleton.Resolve(typeof(object), typeof(TPage).Name);
    }
}
