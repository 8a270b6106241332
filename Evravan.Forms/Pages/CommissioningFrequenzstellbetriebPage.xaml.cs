/*
 * Code-behind for a page whose XAML is compiled at build time, deriving from
 * BaseConnectedStatePage.
 */
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningFrequenzstellbetriebPage : BaseConnectedStatePage
    {
        public CommissioningFrequenzstellbetriebPage()
        {
            // Builds the XAML-defined layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
