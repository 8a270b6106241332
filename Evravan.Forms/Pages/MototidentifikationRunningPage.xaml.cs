/*
 * Code-behind for a page that inherits BaseConnectedStatePage and adds nothing beyond loading its
 * compiled XAML.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MototidentifikationRunningPage : BaseConnectedStatePage
    {
        public MototidentifikationRunningPage() : base()
        {
            // Builds the controls declared in the page's XAML; without this call the page has no
            // content.
            InitializeComponent();
        }
    }
}
