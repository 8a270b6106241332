/*
 * Code-behind for a XAML page derived from BaseHamburgerPage; it only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages.ObriTia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ObriTiaHomePage : BaseHamburgerPage
	{
		public ObriTiaHomePage()
		{
			// Builds the controls declared in this page's XAML, which is compiled at build time.
			InitializeComponent();
		}
	}
}
