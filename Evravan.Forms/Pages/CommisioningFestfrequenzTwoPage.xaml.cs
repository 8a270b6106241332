/*
 * Code-behind for a compiled XAML page deriving from BaseConnectedStatePage; it adds nothing
 * beyond loading its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommisioningFestfrequenzTwoPage : BaseConnectedStatePage
    {
        public CommisioningFestfrequenzTwoPage()
        {
            // Builds the XAML-declared elements; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
