// Stand-in for Prism (Prism.Forms): the device service over Xamarin.Forms' Device class.
using System;
using Prism.AppModel;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IDeviceService
    {
        RuntimePlatform RuntimePlatform { get; }

        void BeginInvokeOnMainThread(Action action);
    }

    public class DeviceService : IDeviceService
    {
        /// <summary>
        /// The enum names match Xamarin's platform strings; any other platform is Unknown.
        /// </summary>
        public RuntimePlatform RuntimePlatform =>
            Enum.TryParse(Device.RuntimePlatform, out RuntimePlatform platform) ? platform : RuntimePlatform.Unknown;

        public void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
    }
}
