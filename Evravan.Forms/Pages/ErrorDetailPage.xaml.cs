/*
 * Page code-behind that only builds its XAML-declared layout when constructed.
 */
using Evravan.Forms.Styles;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace Evravan.Forms.Pages
{
    public partial class ErrorDetailPage : BaseConnectedStatePage
    {
        public ErrorDetailPage()
        {
            // Creates the XAML-declared controls; must run before any of them are used.
            InitializeComponent();
        }
    }
}
