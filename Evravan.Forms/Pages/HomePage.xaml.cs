/*
 * Builds the home page's XAML layout, logging any construction failure as an error before passing
 * the exception on.
 */
using Prism.Services;
using System;
using Microsoft.Extensions.Logging;
using Prism.AppModel;
using Microsoft.Extensions.Configuration;
using Xamarin.Forms;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Evravan.Forms.Pages
{
	public partial class HomePage : BaseHamburgerPage
	{
		public HomePage()
		{
			try
			{
				InitializeComponent();
			}
			catch (Exception ex)
			{
				IoC.Get<ILogger>().LogError(ex, "Can't initialize page!");
				// A bare throw keeps the original stack trace, so callers still see the failure
				// after logging.
				throw;
			}
		}
	}
}
