/*
 * Holds the current Xamarin.Forms page as a single settable property.
 */
using Xamarin.Forms;

namespace Evravan.Forms.Services
{
    public interface ICurrentPageService
    {
        Page Current { get; set; }
    }
}
