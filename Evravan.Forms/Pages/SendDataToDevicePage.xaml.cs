/*
 * Code-behind for a page with compiled XAML, derived from BasePage; its constructor loads the
 * markup.
 */
using Prism.Navigation;
using Prism.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SendDataToDevicePage : BasePage
	{
		public SendDataToDevicePage()
		{
            // Builds the controls declared in XAML, so named elements are null until this runs.
            InitializeComponent();
		}
    }
}
