using Evravan.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages.ObriTia
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ObriTiaUnitPage : BaseHamburgerPage
    {
        public ObriTiaUnitPage()
        {
            InitializeComponent();
        }
    }
}
