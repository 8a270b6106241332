using Evravan.Forms.Services;
using Evravan.Forms.Views;
using Prism;
using Prism.Ioc;
using Prism.Logging;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms
{
    [XamlFilePath("App.xaml")]
    public partial class App : PrismApplicationBase
    {
        protected override void OnInitialized()
        {
            // Loads the application XAML resources before any page is navigated to.
            InitializeComponent();

        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One shared logger instance, so every resolver of ILog gets the same object.
            containerRegistry.RegisterInstance<ILog>(new ClientLogger(App.SPICE_CLIENT_ID));
            
        }

        protected override void ConfigureViewModelLocator()
        {
            // View models come from the Prism container, so their constructor dependencies, such
            // as ILog, get injected.
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) =>
            {
                return Container.Resolve(type);
            });
            // Naming convention: Evravan.Forms.Views.MainPage maps to
            // Evravan.Forms.ViewModels.MainPageModel. Without an assembly-qualified name,
            // Type.GetType searches only the calling assembly and the core library, and returns
            // null when nothing matches.
            ViewModelLocationProvider.SetDefaultViewTypeToViewModelTypeResolver((ty) =>
            {
                // Replace rewrites every ".Views." in the full name, not only the first one.
                return System.Type.GetType(ty.FullName.Replace(".Views.", ".ViewModels.") + "Model");
            });
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
