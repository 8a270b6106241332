/*
 * Drives the page shown while a drive's data is read after connecting. On start it clears control
 * warnings, turns expert mode off, then subscribes to the twin's full read and mirrors its
 * progress into ReadDataProgress. A successful read stores parameter 257 in the language service
 * and clears the stack to HomePage. A failed read either returns to StartPage for an unknown
 * device or shows an error toast whose command reconnects and reads again. Cancel stops the
 * pending read, disconnects and returns to StartPage.
 */
using System;
using System.Linq;
using System.Reactive;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation;
using Evravan.Forms.Exceptions;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Evravan.Forms.ViewModels
{
    public class ConnectDevicePageViewModel : BaseViewModel
    {
        private readonly ILogger _logger;
        private readonly IDriveControlTwin _driveControlTwin;
        private readonly ICustomNavigationService _navigationService;
        private readonly ILanguageService _languageService;
        private readonly IControlWarningService _controlWarningService;
        private readonly IExpertModeStatefulService _expertModeStatefulService;
        private readonly IToast _errorToast;

        /// <summary>
        /// Holds the subscription to the current full read. Disposing it detaches the failure and
        /// completion handlers, so a replaced or cancelled read neither navigates nor shows a
        /// toast.
        /// </summary>
        private IDisposable _readAllDataDisposable;
        private double _readDataProgress;

        public IDriveControlTwin Twin => _driveControlTwin;
        public IBluetoothDevice Device => _driveControlTwin.Device;

        public double ReadDataProgress
        {
            get => _readDataProgress;
            private set => SetProperty(ref _readDataProgress, value);
        }

        /// <summary>
        /// A new command instance is built on every get of this property.
        /// </summary>
        public DelegateCommand CancelCommand => new DelegateCommand(async () => await Cancel());

        public ConnectDevicePageViewModel(ILogger logger,
                                          IDriveControlTwin driveControlTwin,
                                          ICustomNavigationService navigationService,
                                          IToastService toastService,
                                          ILanguageService languageService,
                                          IControlWarningService controlWarningService,
                                          IExpertModeStatefulService expertModeStatefulService)
        {
            _logger = logger;
            _driveControlTwin = driveControlTwin;
            _navigationService = navigationService;
            _languageService = languageService;
            _controlWarningService = controlWarningService;
            _expertModeStatefulService = expertModeStatefulService;

            // The lambda reads _errorToast only when it runs, so it can be created before the
            // toast exists. It hides the toast and tries a reconnect. A failed reconnect reshows
            // the toast with a connection message, and a successful one restarts the read through
            // LoadData.
            var command = new DelegateCommand(async () =>
            {
                _errorToast.Hide();

                if (!await Device.TryReconnect())
                {
                    _errorToast.Description = _languageService.GetUI("DiscoverBluetoothPage_Error_Connection");
                    _errorToast.Show();
                    return;
                }

                await LoadData();
            });

            // The description starts empty because every error path sets it before calling Show.
            _errorToast = toastService.CreateError(languageService.GetUI("Error_Title_Common"), "", command, command);
        }

        public override async Task StartAsync(INavigationParameters parametes)
        {
            // Reset is awaited first, so warnings are cleared and expert mode is off before any
            // data is read.
            await Reset();
            await LoadData();
        }

        private async Task Reset()
        {
            _controlWarningService.Reset();
            await _expertModeStatefulService.SetActivated(_driveControlTwin, false);
        }

        private Task LoadData()
        {
            // Disposing the previous read first keeps a retry from leaving two reads whose
            // completion handlers could both navigate.
            _readAllDataDisposable?.Dispose();

            _driveControlTwin.ReadDataProgress
                             .Subscribe(progress => ReadDataProgress = progress)
                             .DependsOn(this, "ProgressUpdate");

            // Emitted items are ignored, and only the error and completion callbacks act. On
            // completion, parameter 257 is stored first and only then is the stack cleared to
            // HomePage.
            _readAllDataDisposable = _driveControlTwin.ReadAllData()
                                                      .Schedule(CreateOn.NewThread, NextOn.UI)
                                                      .Subscribe(_ => { },
                                                                 async ex =>
                                                                 {
                                                                     _logger.LogError(ex, "Can't read all data!");

                                                                     // An unknown device leaves the page entirely. A
                                                                     // timeout or any other error stays here and shows a
                                                                     // toast whose command retries.
                                                                     if (ex is UnknownDeviceException)
                                                                         await ShowUnknownDeviceError();
                                                                     else if (ex is TimeoutException)
                                                                         ShowTimeoutError();
                                                                     else
                                                                         ShowCommonError();
                                                                 },
                                                                 async () =>
                                                                 {
                                                                     await SetParameter257ToLangService();
                                                                     await _navigationService.ClearStackAndNavigateAsync("HomePage");
                                                                 })
                                                      .DependsOn(this, nameof(_driveControlTwin.ReadAllData));

            // The read proceeds through the subscription, so the returned task is already complete
            // when the read starts, not when it ends.
            return Task.FromResult(0);
        }

        private void ShowCommonError()
        {
            _errorToast.Description = _languageService.GetUI("Error_BT_Common");
            _errorToast.Show();
        }

        private void ShowTimeoutError()
        {
            _errorToast.Description = _languageService.GetUI("ConnectDevicePage_Error_Timeout");
            _errorToast.Show();
        }

        private async Task ShowUnknownDeviceError()
        {
            // Navigation happens before the disconnect, and the flag tells StartPage to show the
            // unknown-device error.
            await _navigationService.ClearStackAndNavigateAsync("StartPage",
                                                                new NavigationParameters
                                                                {
                                                                    { StartPageViewModel.ShowUnkonwDeviceErrorKey, true }
                                                                });
            await Device.Disconnect();
        }

        private async Task SetParameter257ToLangService()
        {
            try
            {
                // Awaits the Parameter stream and stores its element at index 257. Take(1) ends
                // the await after the first emitted value.
                _languageService.Parameter257 = await _driveControlTwin.Parameter
                                                                       .Schedule(CreateOn.NewThread)
                                                                       .Select(x => x[257])
                                                                       .Take(1);
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so the completion handler still navigates to
                // HomePage.
                _logger.LogError(ex, "Can't get parameter!");
            }
        }

        private async Task Cancel()
        {
            // Disposing the read before disconnecting keeps its handlers from navigating or
            // showing a toast after the cancel.
            _readAllDataDisposable?.Dispose();

            await Twin.Device.Disconnect();

            // With a device as the data source, StartPage is told to open DiscoverBluetoothPage
            // directly. Otherwise StartPage opens with no parameters.
            if (_driveControlTwin.DataSource == DataSource.Device)
            {
                await _navigationService.ClearStackAndNavigateAsync("StartPage",
                                                                    new NavigationParameters
                                                                    {
                                                                        { StartPageViewModel.NavigateDirectlyToPageKey, "DiscoverBluetoothPage" }
                                                                    });
            }
            else
            {
                await _navigationService.ClearStackAndNavigateAsync("StartPage");
            }
        }
    }
}
