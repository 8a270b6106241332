/*
 * Code-behind for a page whose XAML is compiled at build time; constructing it loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlPage : BaseHamburgerPage
    {
        public ControlPage()
        {
            // Creates the elements declared in the page's XAML, so it must run before they are
            // used.
            InitializeComponent();
        }
    }
}
