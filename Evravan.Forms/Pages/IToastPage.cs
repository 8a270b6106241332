/*
 * Page contract with a pair of calls that add and remove a toast view.
 */
using Xamarin.Forms;

namespace Evravan.Forms.Pages
{
    public interface IToastPage
    {
        void AddToast(View toast);
        void RemoveToast(View toast);
    }
}
