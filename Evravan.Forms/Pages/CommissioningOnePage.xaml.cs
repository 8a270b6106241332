/*
 * Code-behind for a XAML page derived from BaseHamburgerPage that only loads its compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningOnePage : BaseHamburgerPage
    {
        public CommissioningOnePage()
        {
            // Builds the controls declared in the XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
