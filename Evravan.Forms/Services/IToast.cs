/*
 * A toast with title and description text that can be shown and hidden, with IsShowing reporting
 * its state.
 */
namespace Evravan.Forms.Services
{
    public interface IToast
    {
        void Show();
        void Hide();

        string Title { get; set; }

        string Description { get; set; }

        bool IsShowing { get; }
    }
}
