/*
 * Drives the entry page, which offers three ways forward. Connect registers the real twin and goes
 * to Bluetooth discovery. Demo registers the fake twin and goes to ConnectDevicePage. The third
 * opens a data-record chooser. Navigation parameters are copied on start. If they include the
 * unknown-device key, an error toast is shown. If they include the direct-navigation key, the app
 * moves to that page once. This happens in StartAsync on most platforms and in OnAppearing on GTK.
 */
using Evravan.Forms.Services;
using Evravan.Forms.Services.FakeServices;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evravan.Forms.ViewModels
{
    public class StartPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Only the key's presence matters, and its value is ignored.
        /// </summary>
        public const string ShowUnkonwDeviceErrorKey = "ShowUnkonwDeviceErrorKey";

        /// <summary>
        /// The value is turned into a page name with ToString.
        /// </summary>
        public const string NavigateDirectlyToPageKey = "NavigateDirectlyToPageKey";

        private readonly ILogger _log;

        private readonly ICustomNavigationService _navigationService;

        private readonly IDeviceService _deviceService;

        private readonly IOSService _osService;

        /// <summary>
        /// This is null when no parameters were passed. Entries are removed here, not in the
        /// caller's parameters.
        /// </summary>
        private Dictionary<string, object> _navParameters;

        private readonly IToast _unknownDeviceErrorToast;

        private string _versionCode;

        public StartPageViewModel(ILogger log, ICustomNavigationService navigationService, IToastService toastService, ILanguageService languageService, IDeviceService deviceService, IOSService osService)
        {
            _log = log;
            _navigationService = navigationService;
            _deviceService = deviceService;
            _osService = osService;
            _unknownDeviceErrorToast = toastService.CreateError(languageService.GetUI("Error_Title_Common"), languageService.GetUI("Error_UnknownDevice"));
        }

        /// <summary>
        /// Each read of these properties creates a new DelegateCommand instance.
        /// </summary>
        public Prism.Commands.DelegateCommand ConnectCommand => new Prism.Commands.DelegateCommand(async () => await Connect());

        public Prism.Commands.DelegateCommand StartDemoCommand => new Prism.Commands.DelegateCommand(async () => await StartDemo());

        public Prism.Commands.DelegateCommand OpenFileCommand => new Prism.Commands.DelegateCommand(async () => await _navigationService.NavigateAsync("ChooseDataRecordPage"));

        public string VersionCode { get => _versionCode; set => SetProperty(ref _versionCode, value); }

        /// <summary>
        /// The direct navigation is started but not awaited. The key is removed right away, so
        /// OnAppearing, or a later call, cannot navigate a second time.
        /// </summary>
        public override Task StartAsync(INavigationParameters parametes)
        {
            VersionCode = _osService.GetAppVersion();
            _navParameters = parametes?.ToDictionary(x => x.Key, x => x.Value);
            CheckAndShowUnknownDeviceError();
            if (_deviceService.RuntimePlatform != RuntimePlatform.GTK && _navParameters != null && _navParameters.ContainsKey(NavigateDirectlyToPageKey))
            {
                _navigationService.NavigateAsync(_navParameters[NavigateDirectlyToPageKey].ToString());
                _navParameters.Remove(NavigateDirectlyToPageKey);
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// The unknown-device key is never removed, so the toast shows again each time the page
        /// appears while these parameters are held.
        /// </summary>
        public override void OnAppearing()
        {
            CheckAndShowUnknownDeviceError();
            if (_deviceService.RuntimePlatform == RuntimePlatform.GTK && _navParameters != null && _navParameters.ContainsKey(NavigateDirectlyToPageKey))
            {
                _navigationService.NavigateAsync(_navParameters[NavigateDirectlyToPageKey].ToString());
                _navParameters.Remove(NavigateDirectlyToPageKey);
            }
        }

        private void CheckAndShowUnknownDeviceError()
        {
            if (_navParameters != null && _navParameters.ContainsKey(ShowUnkonwDeviceErrorKey))
                _unknownDeviceErrorToast.Show();
        }

        /// <summary>
        /// The real twin is registered before navigating, so the discovery flow resolves it.
        /// Failures are logged and swallowed, which leaves the user on this page.
        /// </summary>
        private async Task Connect()
        {
            try
            {
                IoC.SetSingleton<IDriveControlTwin, DriveControlTwin>();
                await _navigationService.NavigateAsync("DiscoverBluetoothPage");
            }
            catch (Exception e)
            {
                _log.LogError(e, "Error while navigating to discover page!");
            }
        }

        /// <summary>
        /// Registers the fake twin, which is the type SendDataToDevicePageViewModel casts the
        /// injected twin to.
        /// </summary>
        private async Task StartDemo()
        {
            try
            {
                IoC.SetSingleton<IDriveControlTwin, FakeDriveControlTwin>();
                await _navigationService.NavigateAsync("ConnectDevicePage");
            }
            catch (Exception e)
            {
                _log.LogError(e, "Error while navigating to demo page!");
            }
        }
    }
}
