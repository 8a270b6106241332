/*
 * Page contract with a pair of calls that add and remove a PopupContainer.
 */
using Evravan.Forms.Views;

namespace Evravan.Forms.Pages
{
    public interface IPopupPage
    { 
        void AddPopup(PopupContainer popup);
        void RemovePopup(PopupContainer popup);
    }
}
