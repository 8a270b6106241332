using Prism.Common;
using Prism.Navigation;
using System;
using System.Reactive.Linq;
using Xamarin.Forms;
using System.Reactive.Subjects;
using Evravan.Forms.Views;
using Xamarin.Forms.Xaml;
using Microsoft.Extensions.Logging;
using Evravan.Forms.Converters;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : BasePage
    {
        public StartPage()
        {
            try
            {
                // Builds the page's elements from its XAML, which is compiled with the assembly
                // because of the attribute above.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // The failure is logged through the ILogger returned by IoC before anything else
                // happens.
                IoC.Get<ILogger>()
                   .LogError(ex, "Can't initialize page!");
                // Rethrowing keeps the original stack trace, so construction still fails instead
                // of yielding a half-built page.
                throw;
            }
        }
    }
}
