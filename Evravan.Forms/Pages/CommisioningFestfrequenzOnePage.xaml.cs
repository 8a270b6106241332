/*
 * Page whose layout comes entirely from its XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CommisioningFestfrequenzOnePage : BaseConnectedStatePage
    {
		public CommisioningFestfrequenzOnePage ()
		{
			// Builds the controls declared in XAML, so any code using them must follow this call.
			InitializeComponent ();
		}
	}
}
