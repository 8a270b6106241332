/*
 * Code-behind for a compiled XAML page that derives from BaseHamburgerPage and only loads its
 * layout.
 */
using Evravan.Forms;
using Evravan.Forms.Pages;
using Evravan.Forms.Styles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceInfoPage : BaseHamburgerPage
    {
        public DeviceInfoPage()
        {
            // Builds the XAML-declared controls, so it must run before any code uses them.
            InitializeComponent();
        }
    }
}
