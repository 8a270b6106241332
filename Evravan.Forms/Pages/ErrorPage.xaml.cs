/*
 * Code-behind page whose constructor only builds its XAML-declared layout.
 */
#pragma warning disable
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
	public partial class ErrorPage : BaseHamburgerPage
	{
		public ErrorPage()
		{
			// Generated from the XAML; creates and wires the page's declared controls.
			InitializeComponent();
		}
	}
}
