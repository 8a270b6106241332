/*
 * Backs the page from which the user starts the identification. StartAsync subscribes to the
 * machine state, setting Ready only in betrieb and raising a change for NextCommand so its
 * CanExecute is read again. It also subscribes to DataFromPs and keeps the latest i_motor value.
 * NextCommand uses that value to choose between going straight to MototidentifikationRunningPage
 * and first asking for confirmation in a popup.
 */
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Evravan.Forms.ViewModels
{
    public class MototidentifikationStatusPageViewModel : BaseConnectedStateViewModel
    {
        /// <summary>
        /// Threshold below which the i_motor value is treated as zero.
        /// </summary>
        private const float MotorDelta = 0.0001f;

        private readonly IPopupService _popupService;
        private float _imotor;
        private bool _ready;

        /// <summary>
        /// Built anew on every read, so after the property change the view gets a command whose
        /// CanExecute reads the current Ready.
        /// </summary>
        public DelegateCommand NextCommand => new DelegateCommand(async () => await NavigateOrShowPopup(), () => Ready);
        public DelegateCommand CancelCommand => new DelegateCommand(async () => await NavigationService.ClearStackAndNavigateAsync("CommissioningOnePage"));

        public bool Ready
        {
            get => _ready;
            private set => SetProperty(ref _ready, value);
        }

        public MototidentifikationStatusPageViewModel(ILogger logger, ILanguageService languageService, ICustomNavigationService navigationService, IDriveControlTwin twin, IToastService toastService, IPopupService popupService, IMachineStateService machineStateService) : base(logger, languageService, navigationService, twin, toastService, machineStateService)
        {
            _popupService = popupService;
        }

        private async Task NavigateOrShowPopup()
        {
            // Example: an i_motor of 0.00005 is below 0.0001 and navigates at once, as do negative
            // values; 0.5 shows the popup, and only a popup that is not canceled and returns true
            // navigates.
            if(_imotor < MotorDelta)
            {
                await NavigationService.NavigateAsync("MototidentifikationRunningPage");
                return;
            }

            var result = await _popupService.ShowSelfComissioning();
            if(!result.Canceled && result.Result)
            {
                await NavigationService.NavigateAsync("MototidentifikationRunningPage");
            }
        }

        public override Task StartAsync(INavigationParameters parametes)
        {
            Twin.MachineStateObservable
                .Schedule(CreateOn.NewThread)
                .Subscribe(state =>
                {
                    Ready = state == MachineState.betrieb;
                    RaisePropertyChanged(nameof(NextCommand));
                }, e => Logger.LogError(e, "Error while getting machine state"))
                .DependsOn(this, "MachineStateObservable");

            Twin.DataFromPs
                .Select(x => x.i_motor)
                .Schedule(CreateOn.NewThread)
                .Subscribe(iMotor =>
                {
                    // Stored without a property change because it is read only when NextCommand
                    // runs; until the first sample arrives it stays 0, so Next skips the popup.
                    _imotor = iMotor;
                }, e => Logger.LogError(e, $"Error while "))
                .DependsOn(this, "DataFromPs");

            return Task.FromResult(0);
        }
    }
}
