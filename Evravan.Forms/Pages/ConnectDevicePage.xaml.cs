/*
 * Builds the page's compiled XAML layout, logging any construction failure before letting it
 * propagate.
 */
using Prism.Ioc;
using Microsoft.Extensions.Logging;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectDevicePage : BasePage
    {
        public ConnectDevicePage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                IoC.Get<ILogger>().LogError(ex, "Can't initialize page!");
                // Bare throw preserves the original stack trace, so callers still see the failure.
                throw;
            }
        }
    }
}
