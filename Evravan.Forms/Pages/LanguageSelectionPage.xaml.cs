/*
 * Code-behind for a page derived from BaseHamburgerPage whose XAML markup is compiled ahead of
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageSelectionPage : BaseHamburgerPage
    {
        public LanguageSelectionPage()
        {
            // Builds the XAML-declared elements, which don't exist until this runs.
            InitializeComponent();
        }
    }
}
