using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evravan.Forms.Converter;

namespace Evravan.Forms.Pages
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ActValuesPage : BaseHamburgerPage
	{
		/// <summary>
		/// Markup and bindings come from the XAML; this class adds no logic.
		/// </summary>
		public ActValuesPage()
		{
			// Must run first so the XAML bindings and resources exist.
			InitializeComponent ();
		}
	}
}
