/*
 * Code-behind for a XAML page derived from BaseHamburgerPage that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Evravan.Forms.Pages
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ActValuesPage : BaseHamburgerPage
	{
		public ActValuesPage()
		{
			// Builds the controls declared in XAML; named elements are null until this runs.
			InitializeComponent ();
		}
	}
}
