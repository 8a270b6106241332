/*
 * Shared holder for the current Xamarin.Forms page; callers set and read it directly.
 */
using Xamarin.Forms;

namespace Evravan.Forms.Services
{
    public class CurrentPageService : ICurrentPageService
    {
        public Page Current { get; set; }
    }
}
