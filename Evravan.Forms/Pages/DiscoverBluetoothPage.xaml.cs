/*
 * Builds the page's compiled XAML UI, logging any initialization failure before rethrowing it to
 * the caller.
 */
using System;
using Microsoft.Extensions.Logging;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscoverBluetoothPage : BasePage
    {
        public DiscoverBluetoothPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                IoC.Get<ILogger>().LogError(ex, "Can't initialize page!");
                // Bare throw keeps the original stack trace after logging.
                throw;
            }
        }
    }
}
