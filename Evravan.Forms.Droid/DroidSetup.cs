/*
 * Wires the Android layer into the shared setup. The constructor registers the launching activity
 * as both Activity and BootstrapActivity, and this object as DroidSetup. RegisterTypes adds the
 * Firebase service before the core registrations, then the Android versions of constants, storage,
 * main-thread scheduling, OS, Telegram and Bluetooth services.
 */
using Prism;
using Prism.Ioc;
using Microsoft.Extensions.Logging;
using Android.App;
using Evravan.Forms.Utils;
using Evravan.Forms.Droid.Utils;
using Evravan.Forms.Services;
using Evravan.Forms.Droid.Services;
using Android.Content;
using Evravan.Forms.Droid.Bluetooth;

namespace Evravan.Forms.Droid
{
    public class DroidSetup : CoreSetup
    {
        public DroidSetup(BootstrapActivity activity)
        {
            IoC.SetSingleton<Activity>(activity);
            IoC.SetSingleton<BootstrapActivity>(activity);
            IoC.SetSingleton<DroidSetup>(this);
        }

        public override void RegisterTypes(IContainerRegistry ioc)
        {
            ioc.RegisterSingleton<IFirebaseService, DroidFirebaseService>();

            // Register all ore services
            base.RegisterTypes(ioc);

            ioc.RegisterSingleton<IConstants, DroidConstants>();
            ioc.RegisterSingleton<IPersistentStorageService, PersistentStorageService>();
            ioc.RegisterInstance<IMainThreadScheduler>(DroidMainThreadScheduler.Instance);
            ioc.RegisterSingleton<IOSService, Services.OSService>();

            ioc.RegisterSingleton<ITelegramService, DroidTelegramService>();
            // The factory wraps each device it is given in a new BluetoothDevice.
            ioc.RegisterInstance(new BluetoothDeviceFactory(device => new BluetoothDevice(device)));
            ioc.RegisterSingleton<IBluetoothService, DroidBluetoothService>();
        }
    }
}
