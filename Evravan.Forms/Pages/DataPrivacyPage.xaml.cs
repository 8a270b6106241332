/*
 * Code-behind for a XAML page, compiled at build time, extending BaseHamburgerPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataPrivacyPage : BaseHamburgerPage
    {
        public DataPrivacyPage()
        {
            // Builds the XAML-declared view; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
