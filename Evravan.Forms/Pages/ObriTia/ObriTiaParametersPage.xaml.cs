/*
 * Code-behind for a compiled XAML page built on the hamburger base page, adding no behaviour of
 * its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evravan.Forms.Views;

namespace Evravan.Forms.Pages.ObriTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ObriTiaParametersPage : BaseHamburgerPage
    {
        public ObriTiaParametersPage()
        {
            // Builds the controls declared in the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
