/*
 * Starts the app as its launcher activity by showing the splash screen, loading Xamarin.Forms with
 * an App built from DroidSetup and setting Firebase data collection from a stored flag. When
 * started by an intent with a content or file URI, given directly or as the first clip item, it
 * passes that file to the file helper service. It also turns Android's callback-style permission
 * requests and activity results into awaitable tasks. Each request queues a TaskCompletionSource
 * under its request code, and the matching callback completes every source queued for that code.
 * The Bluetooth, location and storage helpers check the current state first and only prompt the
 * user when that is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.SplashScreen;
using Firebase;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Evravan.Forms.Droid
{
    /// <summary>
    /// The intent filter lets other apps send, view or hand over octet-stream data whose path
    /// matches the CoreConstants patterns, which OnCreate then opens as a file.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, Theme = "@style/splashscreen", MainLauncher = true, NoHistory = false)]
    [IntentFilter(
        new[] { Intent.ActionSend, Intent.ActionView, Intent.ActionEdit, Intent.ActionPick, Intent.ActionRun, Intent.ActionSearch },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable, Intent.CategoryLauncher, Intent.CategoryOpenable },
        DataMimeType = "application/octet-stream",
        DataPathPatterns = new [] { CoreConstants.DataPathsLow, CoreConstants.DataPathsUp },
        DataScheme = "",
        DataHost = "*")]
    public class BootstrapActivity : FormsAppCompatActivity
    {
        public const int EmailRequestCode = 1337;
        
        // Pending permission requests, keyed by request code. Each code has a queue, so callers
        // who ask again before Android answers all receive that one answer.
        private readonly Dictionary<int, Queue<TaskCompletionSource<bool>>> _permissionRequests = new Dictionary<int, Queue<TaskCompletionSource<bool>>>();
        // Pending startActivityForResult calls, keyed by request code in the same way as
        // permission requests.
        private readonly Dictionary<int, Queue<TaskCompletionSource<bool>>> _startActivityRequests = new Dictionary<int, Queue<TaskCompletionSource<bool>>>();
        // Rationale toasts that are still showing; tapping any one of them hides them all.
        private readonly Queue<IToast> _permissionToasts = new Queue<IToast>();

        // Codes that Android echoes back in the result callbacks. Each value must differ from the
        // others, or a result would complete the wrong queue.
        private enum PermissionRequestId
        {
            EnableBluetoothRequest = 8008,
            ActivateLocation = 123,
            CoarseLoactionPermission = 42,
            ReadExternalStoragePermission = 5,
            WriteExternalStoragePermission = 1001,
            BluetoothScan = 2001,
            BluetoothConnect = 2002
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Setup MainThread extension
            MainThreadInfo.Init();

            // AndroidX requires the splash screen to be installed before base.OnCreate runs.
            SplashScreen.InstallSplashScreen(this);

            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // Xamarin.Forms init
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // The DroidSetup constructor registers this activity in IoC, so the IoC lookups below
            // can only work after this line.
            base.LoadApplication(new App(new DroidSetup(this)));

            // Firebase Crashlytics Init
            try
            {
                // A Firebase failure is logged rather than rethrown, so startup and file opening
                // still go ahead.
                FirebaseApp.InitializeApp(this);
                var crashlyticsActivated = IoC.Get<IPersistentStorageService>().CrashlyticsActivated;
                FirebaseApp.Instance.SetDataCollectionDefaultEnabled(Java.Lang.Boolean.ValueOf(crashlyticsActivated));
            }
            catch (Exception ex)
            {
                var outerMessage = $"Error while initialize Firebase Crashlytics: {ex}";
                var logger = IoC.Get<Microsoft.Extensions.Logging.ILogger>();
                logger.LogError(outerMessage);
            }

            // A plain launcher start carries no file, so nothing more is done.
            if (string.IsNullOrEmpty(this.Intent.Action)
                || this.Intent.Action == Intent.ActionMain)
            {
                return;
            }

            var uri = this.Intent.Data;
            if (uri != null)
            {
                // Only content and file URIs are read through the ContentResolver. Any other data
                // URI falls through to the clip data check.
                if ("content" == uri.Scheme || "file" == uri.Scheme)
                {
                    OpenFile(uri);
                    return;
                }
            }

            if (this.Intent.ClipData == null)
            {
                return;
            }
            // Only the first clip item is used, so a share of three files opens just the first.
            var clipDataItem = this.Intent.ClipData.GetItemAt(0);
            OpenFile(clipDataItem.Uri);
        }

        // async void: the caller does not wait for this, so a file that cannot be opened is
        // logged and reported here with the same error toast as a record that cannot be read.
        private async void OpenFile(Android.Net.Uri data)
        {
            try
            {
                var stream = this.ContentResolver.OpenInputStream(data);
                var inveorFile = IoC.Get<IInveorFileHelperService>();
                // The name is taken from the URI path without its extension, so a path ending in
                // /docs/report.bin gives "report".
                var fileName = System.IO.Path.GetFileNameWithoutExtension(data.Path);
                await inveorFile.HandleInveorFile(stream, fileName);
            }
            catch (Exception ex)
            {
                IoC.Get<Microsoft.Extensions.Logging.ILogger>().LogError(ex, "Can't open the shared file!");
                var languageService = IoC.Get<ILanguageService>();
                IoC.Get<IToastService>().CreateError(languageService.GetUI("Error_Title_Common"), languageService.GetUI("Error_File_Open_Common")).Show();
            }
        }

        // Returns null when the device has no Bluetooth adapter, and otherwise whether it is
        // switched on. From Android 12 (S) the adapter is read from BluetoothManager.
        public bool? IsBluetoothEnabled()
        {
            BluetoothAdapter bluetoothAdapter;
            if (Build.VERSION.SdkInt < BuildVersionCodes.S)
            {
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'BluetoothAdapter.DefaultAdapter' is unsupported on: 'tvossimulator'
                bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'BluetoothAdapter.DefaultAdapter' is unsupported on: 'tvossimulator'
            }
            else
            {
                var bluetoothManager = (BluetoothManager)this.GetSystemService(BluetoothService);
                bluetoothAdapter = bluetoothManager?.Adapter;
            }


            if (bluetoothAdapter == null)
            {
                IoC.Get<Microsoft.Extensions.Logging.ILogger>().LogWarning("Bluetooth is not supported on this device");
                return null;

            }

            return bluetoothAdapter.IsEnabled;
        }

        public Task<bool> EnableBluetooth()
        {
            var bltActiveInfo = this.IsBluetoothEnabled();
            if (!bltActiveInfo.HasValue || bltActiveInfo.Value)
            {
                // This covers both early cases: with no adapter the result is false, and with
                // Bluetooth already on it is true. Otherwise the system dialog runs, and the
                // result is true only if it ends with Result.Ok.
                return Task.FromResult(bltActiveInfo.HasValue);
            }

            var enableBltIntent = new Intent(BluetoothAdapter.ActionRequestEnable);
            return this.StartActivityForResultAsync(enableBltIntent, (int)PermissionRequestId.EnableBluetoothRequest);
        }

        public async Task<bool> EnableLocation()
        {
            if (this.IsLocationServiceActive())
            {
                return true;
            }

            var enableLocationIntent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            // The result code of the settings screen is ignored. Location counts as active only if
            // the GPS provider is on after the user returns.
            await this.StartActivityForResultAsync(enableLocationIntent, (int)PermissionRequestId.ActivateLocation);
            return this.IsLocationServiceActive();
        }

        private bool IsLocationServiceActive()
        {
            var locationManager = (LocationManager)this.GetSystemService(Context.LocationService);
            // Only the GPS provider counts, so network-only location reports false.
            return locationManager.IsProviderEnabled(LocationManager.GpsProvider);
        }

        public Task<bool> HasCoarseLocationPermission()
        {
            // Android 9 (P) and older ask for coarse location, and newer versions ask for fine
            // location. Both use the same request code and rationale text.
            if (Build.VERSION.SdkInt <= BuildVersionCodes.P)
            {
                return this.RequestPermission(Android.Manifest.Permission.AccessCoarseLocation, "Permsission_Bt_Description", (int)PermissionRequestId.CoarseLoactionPermission);
            }
            else
            {
                return this.RequestPermission(Android.Manifest.Permission.AccessFineLocation, "Permsission_Bt_Description", (int)PermissionRequestId.CoarseLoactionPermission);
            }
        }

        public Task<bool> HasReadExternalStoragePermission()
        {
            return this.RequestPermission(Android.Manifest.Permission.ReadExternalStorage, "Permission_Wr_Description", (int)PermissionRequestId.ReadExternalStoragePermission);
        }

        public Task<bool> HasWriteExternalStoragePermission()
        {
            return this.RequestPermission(Android.Manifest.Permission.WriteExternalStorage, "Permission_Rd_Description", (int)PermissionRequestId.WriteExternalStoragePermission);
        }

        public async Task<bool> HasBluetoothPermission()
        {
            // The permissions are requested one after the other, as Android answers a request made
            // while another is open with empty arrays; the result is true only if both are granted.
            var permissions = new[]
            {
                await this.RequestPermission("android.permission.BLUETOOTH_SCAN", "Manifest.Permission.BluetoothScan", (int)PermissionRequestId.BluetoothScan),
                await this.RequestPermission("android.permission.BLUETOOTH_CONNECT", "Manifest.Permission.BluetoothConnect", (int)PermissionRequestId.BluetoothConnect)
            };
            return permissions.All(x => x);
        }

        private Task<bool> RequestPermission(string permission, string description, int requestId)
        {
            // Below Android 6 (M) permissions are granted at install time, so the result is true
            // at once, as it is when the permission is already held.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M
                || ContextCompat.CheckSelfPermission(this, permission) == Permission.Granted)
            {
                return Task.FromResult(true);
            }

            var tcs = new TaskCompletionSource<bool>();

            if (!this._permissionRequests.ContainsKey(requestId))
            {
                this._permissionRequests[requestId] = new Queue<TaskCompletionSource<bool>>();
            }
            // The source is queued before the request is made, so the callback always finds it.
            this._permissionRequests[requestId].Enqueue(tcs);

            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, permission))
            {
                var toastService = IoC.Get<IToastService>();
                var languageService = IoC.Get<ILanguageService>();
                // When Android says a rationale is due, the request waits until the user taps the
                // toast. Both of its commands make the same request.
                var toast = toastService.CreateError(
                    languageService.GetUI("Permsission_Title_Common"),
                    languageService.GetUI(description),
                    RequestPermissionAndClose(() => ActivityCompat.RequestPermissions(this, new[] { permission }, requestId)),
                    RequestPermissionAndClose(() => ActivityCompat.RequestPermissions(this, new[] { permission }, requestId))
                );

                this._permissionToasts.Enqueue(toast);
                toast.Show();
            }
            else
            {
                ActivityCompat.RequestPermissions(this, new[] { permission }, requestId);
            }

            return tcs.Task;
        }

        // Wraps a permission request so that, once it is made, every rationale toast still showing
        // is hidden, not only the one that was tapped.
        private DelegateCommand RequestPermissionAndClose(Action requestAction)
        {
            return new DelegateCommand(() =>
            {
                requestAction();
                while (this._permissionToasts.TryDequeue(out var toast))
                {
                    toast.Hide();
                }
            });
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Results for codes that were never queued, such as activities started elsewhere, are
            // ignored.
            if (!this._startActivityRequests.ContainsKey(requestCode))
            {
                return;
            }
            while (this._startActivityRequests[requestCode].TryDequeue(out var tcs))
            {
                // Every caller waiting on the code gets the same answer: true only for Result.Ok,
                // so Canceled gives false. The queue is left empty.
                tcs.SetResult(resultCode == Result.Ok);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Only answers for a single permission complete the tasks. An empty answer, which
            // Android gives for an interrupted request, leaves them pending.
            if (permissions.Length == 1
                && this._permissionRequests.ContainsKey(requestCode))
            {
                while (this._permissionRequests[requestCode].TryDequeue(out var tcs))
                {
                    // If two callers are queued under code 42, both get the result of the first
                    // grant entry.
                    tcs.SetResult(grantResults[0] == Permission.Granted);
                }
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public Task<bool> StartActivityForResultAsync(Intent intent, int requestCode)
        {
            var tcs = new TaskCompletionSource<bool>();

            if (!this._startActivityRequests.ContainsKey(requestCode))
            {
                this._startActivityRequests[requestCode] = new Queue<TaskCompletionSource<bool>>();
            }
            this._startActivityRequests[requestCode].Enqueue(tcs);

            // The source is queued before the activity starts, so OnActivityResult can find it
            // under the same code.
            this.StartActivityForResult(intent, requestCode);

            return tcs.Task;
        }
    }
}
