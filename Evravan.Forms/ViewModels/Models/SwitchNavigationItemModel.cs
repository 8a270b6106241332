/*
 * Navigation item that adds a bindable on/off flag, IsActivated, stored in a private field.
 */
namespace Evravan.Forms.ViewModels.Models
{
    public class SwitchNavigationItemModel : BaseNavigationItemModel
    {
        private bool _isActivated;

        public bool IsActivated
        {
            get => _isActivated;
            set => SetProperty(ref _isActivated, value);
        }
    }
}
