// Stand-in for Prism (Prism.Forms): the application base class with its start sequence and device-back handling.
using Prism.Behaviors;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        private readonly IPlatformInitializer _platformInitializer;

        /// <summary>
        /// Everything is registered and the first navigation started before the constructor
        /// returns.
        /// </summary>
        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            _platformInitializer = platformInitializer;
            ModalPopped += OnModalPopped;
            Initialize();
        }

        public IContainerProvider Container { get; private set; }

        protected INavigationService NavigationService { get; set; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        protected virtual void ConfigureViewModelLocator()
        {
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, viewModelType) => Container.Resolve(viewModelType));
        }

        private void Initialize()
        {
            ConfigureViewModelLocator();

            var container = CreateContainerExtension();
            Container = container;
            ContainerLocator.Container = container;

            RegisterRequiredTypes(container);
            _platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);
            container.FinalizeExtension();

            NavigationService = container.Resolve<INavigationService>();
            OnInitialized();
        }

        /// <summary>
        /// The navigation service is transient, so every resolve gets a new one.
        /// </summary>
        private static void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IApplicationProvider, ApplicationProvider>();
            containerRegistry.RegisterSingleton<IDeviceService, DeviceService>();
            containerRegistry.RegisterSingleton<IPageBehaviorFactory, PageBehaviorFactory>();
            containerRegistry.Register(typeof(INavigationService), typeof(PageNavigationService));
        }

        /// <summary>
        /// Pops that the navigation service started are handled there; any other pop (the
        /// device's back button) gets the same callbacks here.
        /// </summary>
        private void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (PageNavigationService.IsChangingPages)
            {
                return;
            }

            PageNavigationService.OnModalPagePopped(e.Modal, MainPage);
        }
    }
}
