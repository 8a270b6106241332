/*
 * Code-behind for a page that only loads its XAML-declared layout.
 */
namespace Evravan.Forms.Pages
{
    using Xamarin.Forms.Xaml;

    public partial class ParametersPage : BaseHamburgerPage
    {
        public ParametersPage()
        {
            // Builds the controls declared in this page's XAML markup.
            InitializeComponent();
        }
    }
}
