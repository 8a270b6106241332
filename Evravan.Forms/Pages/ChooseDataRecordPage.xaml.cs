/*
 * Code-behind for a Xamarin.Forms page whose constructor only loads its XAML-compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseDataRecordPage : BasePage
    {
        public ChooseDataRecordPage()
        {
            // Creates the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
