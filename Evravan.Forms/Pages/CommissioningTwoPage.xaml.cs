/*
 * Code-behind for a XAML page derived from BaseConnectedStatePage, with its markup compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evravan.Forms.Styles;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningTwoPage : BaseConnectedStatePage
    {
        public CommissioningTwoPage()
        {
            // Creates the controls declared in the page's XAML; they do not exist until this runs.
            InitializeComponent();
        }
    }
}
