/*
 * Code-behind for a page whose constructor only builds its layout from the page's XAML.
 */
using Evravan.Forms.Styles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
	public partial class MototidentifikationStartPage : BaseConnectedStatePage
	{
		public MototidentifikationStartPage()
		{
			InitializeComponent();
		}
	}
}
