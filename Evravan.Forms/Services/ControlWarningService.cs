/*
 * Asks the user to confirm a control warning once per device. CheckWarning returns true at once
 * when the current device address equals the last confirmed one. Otherwise it shows the popup and
 * stores the address only if the user confirmed without cancelling. Reset clears the stored
 * address so the next check prompts again.
 */
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public class ControlWarningService : IControlWarningService
    {
        private readonly IDriveControlTwin _driveControlTwin;
        private readonly IPopupService _popupService;
        private string _enabledDeviceAdress = string.Empty;

        public ControlWarningService(IDriveControlTwin driveControlTwin, IPopupService popupService)
        {
            _driveControlTwin = driveControlTwin;
            _popupService = popupService;
        }

        public async Task<bool> CheckWarning()
        {
            if (_driveControlTwin.Device.Address == _enabledDeviceAdress) return true;

            var result = await _popupService.ShowControlWarning();
            if (result.Canceled || !result.Result) return false;
            _enabledDeviceAdress = _driveControlTwin.Device.Address;
            return true;
        }

        public void Reset()
        {
            _enabledDeviceAdress = string.Empty;
        }
    }
}
