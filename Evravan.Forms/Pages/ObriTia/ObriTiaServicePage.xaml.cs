/*
 * Page code-behind whose constructor only loads its XAML-declared layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages.ObriTia
{
    public partial class ObriTiaServicePage : BaseHamburgerPage
    {
        public ObriTiaServicePage()
        {
            // Creates the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
