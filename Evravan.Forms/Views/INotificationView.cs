/*
 * View contract with settable Title and Description text, the same pair that IToast exposes.
 */
namespace Evravan.Forms.Views
{
    public interface INotificationView
    {
        string Title
        {
            get; set;
        }

        string Description
        {
            get; set;
        }
    }
}
