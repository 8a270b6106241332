/*
 * Base for classes that work with a drive through IDriveControlService and the app's IConstants.
 * IsBrandingOk reads the drive's device name from an HMI parameter and decides whether this app
 * may work with it. An app named VSD+ accepts VSD+ or EVRAVAN drives. The EVRAVAN app accepts any
 * drive not named VSD+. Any other app accepts EVRAVAN drives or drives with its own name.
 */
using Evravan.Forms.Models;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public abstract class AbstractDriveControlTwin
    {
        public const string EvravanDeviceName = "EVRAVAN";
        public const string VsdPlusDeviceName = "VSD+";

        protected AbstractDriveControlTwin(IDriveControlService driveControl, IConstants constants)
        {
            DriveControl = driveControl;
            Constants = constants;
        }

        protected readonly IDriveControlService DriveControl;
        protected readonly IConstants Constants;

        protected async Task<bool> IsBrandingOk()
        {
            var deviceNameParameter = await DriveControl.GetHmiParameter((int)HmiParameterIndex.Device);
            // NUL characters are removed so that a zero-padded name such as "VSD+\0\0" compares
            // equal to the constant. A null UsrName stays null and is accepted only by the EVRAVAN
            // rule below.
            var deviceName = deviceNameParameter.UsrName?.Replace("\0", "");
            
            if (Constants.DeviceName == VsdPlusDeviceName) return deviceName == VsdPlusDeviceName || deviceName == EvravanDeviceName;

            // The EVRAVAN app accepts any drive except one named VSD+, including one with no
            // name.
            if (Constants.DeviceName == EvravanDeviceName) return deviceName != VsdPlusDeviceName;

            // For example, an app named "X" accepts drives named "EVRAVAN" or "X", and rejects
            // "VSD+" and a drive with no name.
            return deviceName == EvravanDeviceName || deviceName == Constants.DeviceName;
        }
    }
}
