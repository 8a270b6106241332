using Evravan.Forms.Models;
using Evravan.Forms.ViewModels.Models;
using System;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Controls which parameters the installer view shows and allows to edit.
    /// </summary>
    public interface IExpertModeStatefulService
    {
        /// <summary>
        /// Determines if parameter can be shown on Installer View depending on mode
        /// </summary>
        /// <param name="parameter">The parameter which should be checked</param>
        /// <returns>True if parameter can be shown an false otherwise</returns>
        bool CanShowParameter(Models.Parameter parameter);

        /// <summary>
        /// Determines if parameter can be edittet on Installer View depending on mode
        /// </summary>
        /// <param name="parameter">The parameter which should be checked</param>
        /// <returns>True if parameter can be shown an false otherwise</returns>
        bool CanEditParameter(Models.Parameter parameter);

        IObservable<bool> Activated { get; }

        /// <summary>
        /// Turning expert mode on or off can involve a popup, such as a password prompt. The result
        /// tells whether the user cancelled.
        /// </summary>
        IObservable<Forms.PopupResult<bool>> SetActivated(IDriveControlTwin twin, bool value);
    }
}
