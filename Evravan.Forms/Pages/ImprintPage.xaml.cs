/*
 * Code-behind for a XAML-compiled page derived from BaseHamburgerPage; its constructor only loads
 * the page's markup.
 */
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImprintPage : BaseHamburgerPage
    {
        public ImprintPage()
            : base()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
