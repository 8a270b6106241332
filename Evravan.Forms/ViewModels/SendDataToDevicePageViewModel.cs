/*
 * Runs the demo hand-off. When the page starts, it resets control warnings and pushes data from
 * the fake twin to a device while mirroring the send progress. On success it switches the IoC
 * registration to the real twin and restarts navigation at ConnectDevicePage. An unknown device
 * sends the user back to StartPage with an error flag and then disconnects. A timeout or any other
 * failure shows an error toast, whose command reconnects and retries the send.
 */
using Evravan.Forms.Exceptions;
using Evravan.Forms.Services;
using Evravan.Forms.Services.FakeServices;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Evravan.Forms.ViewModels
{
    public class SendDataToDevicePageViewModel : BaseViewModel
    {
        private readonly ILogger _logger;
        private readonly FakeDriveControlTwin _fakeDriveControlTwin;
        private readonly ICustomNavigationService _navigationService;
        private readonly IDriveControlService _driveControlService;
        private readonly ILanguageService _languageService;
        private readonly IControlWarningService _controlWarningService;
        private readonly IToast _errorToast;

        private double _sendDataProgress;

        public double SendDataProgress { get => _sendDataProgress; set => SetProperty(ref _sendDataProgress, value); }

        public SendDataToDevicePageViewModel(IDriveControlTwin twin, ILogger logger, ICustomNavigationService navigationService, IDriveControlService driveControlService, IToastService toastService, ILanguageService languageService, IControlWarningService controlWarningService)
        {
            // The injected twin must be a FakeDriveControlTwin, because any other type makes this
            // cast throw during construction.
            _fakeDriveControlTwin = (FakeDriveControlTwin)twin;
            _logger = logger;
            _navigationService = navigationService;
            _driveControlService = driveControlService;
            _languageService = languageService;
            _controlWarningService = controlWarningService;

            // The command is built before the toast because the toast is created with it. The
            // lambda reads _errorToast only when it runs, and by then the field has been assigned.
            var command = new DelegateCommand(
                async () =>
                {
                    _errorToast.Hide();

                    // If reconnecting fails, the user sees a connection error and the send is not
                    // attempted, so the user can retry from the toast again.
                    if (!await _driveControlService.Device.TryReconnect())
                    {
                        _errorToast.Description = _languageService.GetUI("DiscoverBluetoothPage_Error_Connection");
                        _errorToast.Show();
                        return;
                    }

                    await SendData();
                });

            _errorToast = toastService.CreateError(languageService.GetUI("Error_Title_Common"), "", command, command);
        }

        public override async Task StartAsync(INavigationParameters parametes)
        {
            _controlWarningService.Reset();
            await SendData();
        }

        /// <summary>
        /// The specific catch blocks must come before the general Exception catch, since C# rejects
        /// a derived exception caught after its base.
        /// </summary>
        private async Task SendData()
        {
            try
            {
                ProgressUpdate();
                await _fakeDriveControlTwin.SendDataToDevice();
                // The real twin is registered only after the fake twin has finished sending, so
                // later page view models resolve the real one.
                IoC.SetSingleton<IDriveControlTwin, DriveControlTwin>();
                await _navigationService.ClearStackAndNavigateAsync("ConnectDevicePage");
            }
            catch (UnknownDeviceException e)
            {
                _logger.LogError(e, "Try to connect to unknown device.");
                // StartPage reacts only to this key being present, and shows its unknown-device
                // toast. The disconnect runs after the navigation.
                await _navigationService.ClearStackAndNavigateAsync("StartPage", new NavigationParameters() { { StartPageViewModel.ShowUnkonwDeviceErrorKey, true } });
                await _driveControlService.Device.Disconnect();
            }
            catch (TimeoutException e)
            {
                _logger.LogError(e, "Reached timeout!");
                _errorToast.Description = _languageService.GetUI("ConnectDevicePage_Error_Timeout");
                _errorToast.Show();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error while sending data!");
                _errorToast.Description = _languageService.GetUI("Error_BT_Common");
                _errorToast.Show();
            }
        }

        /// <summary>
        /// Each call adds a subscription that copies fake-twin progress into SendDataProgress for
        /// binding.
        /// </summary>
        private void ProgressUpdate() => _fakeDriveControlTwin.SendDataProgress.Subscribe(progress => SendDataProgress = progress).DependsOn(this, "ProgressUpdate");
    }
}
