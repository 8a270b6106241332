using Evravan.Forms.ViewModels.Models;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Modal dialogs. Each result carries the value together with whether the user cancelled.
    /// </summary>
    public interface IPopupService
    {
        /// <summary>
        /// Shows a value input and returns a float.
        /// </summary>
        /// <param name="popupParameterViewModel"></param>
        /// <returns></returns>
        Task<Forms.PopupResult<float>> ShowInput(BasePopupParameterViewModel popupParameterViewModel);

        /// <summary>
        /// Shows a warning popup.
        /// </summary>
        /// <returns>Returns true when user accept the warning and false when user cancel.</returns>
        Task<Forms.PopupResult<bool>> ShowControlWarning();

        /// <summary>
        /// Notification that selfcomissioning is in progress.
        /// </summary>
        /// <returns></returns>
        Task<Forms.PopupResult<bool>> ShowSelfComissioning();

        /// <summary>
        /// Asks the user for a file name.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="fileending"></param>
        /// <returns></returns>
        Task<Forms.PopupResult<string>> ShowFileNameInput(string filename, string fileending);

        /// <summary>
        /// Shows a warning that the user is going to delete a file.
        /// </summary>
        /// <returns>Returns true if the user accepts.</returns>
        Task<Forms.PopupResult<bool>> ShowDeleteFileWarning();

        /// <summary>
        /// Requests a password from the user
        /// </summary>
        /// <returns>The result and if cancelled</returns>
        Task<Forms.PopupResult<bool>> ShowPassword(string password);
    }
}
