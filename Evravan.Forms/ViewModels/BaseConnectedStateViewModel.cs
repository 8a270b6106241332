/*
 * Base for view models of pages shown while a device twin is available; it keeps the machine state
 * text and colour and a status-tap command current while the page is shown. OnNavigatedTo starts
 * two reactive subscriptions before the base class runs StartAsync. One feeds MachineStateInfo
 * from the machine state service. The other derives StatusTappedCommand from the twin's
 * manual-mode and machine-state streams. Both are registered through DependsOn with a fixed key,
 * and errors from either stream are only logged.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation;

namespace Evravan.Forms.ViewModels
{
    public abstract class BaseConnectedStateViewModel : BaseViewModel
    {
        protected readonly ILogger Logger;
        protected readonly ILanguageService LanguageService;
        protected readonly ICustomNavigationService NavigationService;
        protected readonly IToastService ToastService;
        protected readonly IMachineStateService MachineStateService;
        public IDriveControlTwin Twin { get; }
        public IBluetoothDevice Device => Twin.Device;
        /// <summary>
        /// True when the twin's data source is a file.
        /// </summary>
        public bool IsDataFromFile => Twin.DataSource == DataSource.File;
        private DelegateCommand _statusTappedCommand;
        public DelegateCommand StatusTappedCommand
        {
            get => _statusTappedCommand;
            set => SetProperty(ref _statusTappedCommand, value);
        }
        
        private MachineStateInfo _machineStateInfo;
        public MachineStateInfo MachineStateInfo
        {
            get => _machineStateInfo;
            set => SetProperty(ref _machineStateInfo, value);
        }
        public DelegateCommand BackCommand => new DelegateCommand(async () => await NavigationService.GoBackAsync());

        protected BaseConnectedStateViewModel(ILogger logger,
                                              ILanguageService languageService,
                                              ICustomNavigationService navigationService,
                                              IDriveControlTwin twin,
                                              IToastService toastService,
                                              IMachineStateService machineStateService)
        {
            Twin = twin;
            
            Logger = logger;
            LanguageService = languageService;
            NavigationService = navigationService;
            ToastService = toastService;

            MachineStateService = machineStateService;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            SetMachineStateInfo();
            AddNavigationToStatusBar();
            
            base.OnNavigatedTo(parameters);
        }

        private void SetMachineStateInfo()
        {
            // Each value from GetTextAndColor replaces MachineStateInfo, which raises a change
            // notification through SetProperty; a stream error is logged and ends this
            // subscription.
            MachineStateService
                .GetTextAndColor()
                .Subscribe(machineStateInfo => MachineStateInfo = machineStateInfo, 
                           ex => Logger.LogError(ex, "MachineStateInfo threw error!"))
                .DependsOn(this, "ShowMachineStateToastOnMachineStateError");
        }

        private void AddNavigationToStatusBar()
        {
            // CombineLatest emits only after both the manual-mode stream and the machine-state
            // stream have produced a value, then again whenever either changes;
            // DistinctUntilChanged drops repeated machine states, so only a real state change or a
            // manual-mode change rebuilds the command.
            Twin.IsInManualMode
                .CombineLatest(Twin.MachineStateObservable.DistinctUntilChanged(), (isManualMode, state) => (isManualMode, state))
                .Subscribe(valueTuple =>
                {
                    var (isManualMode, state) = valueTuple;
                    SetStatusTappedCommand(isManualMode, state);
                    
                }, ex => Logger.LogError(ex, "Machinestate threw error!"))
                .DependsOn(this, "AddNavigationToStatusBar");
        }

        private void SetStatusTappedCommand(bool isManualMode, MachineState state)
        {
            // An error stop takes precedence: with state fehlerstopp the tap leads to ErrorPage
            // whether or not manual mode is on, manual mode otherwise leads to ControlPage, and in
            // any other case the command is null. Example: (true, fehlerstopp) gives ErrorPage,
            // (true, other state) gives ControlPage, (false, other state) gives null.
            if (state == MachineState.fehlerstopp)
            {
                StatusTappedCommand = new DelegateCommand(async () => await NavigationService.ClearStackAndNavigateAsync("ErrorPage"));
            }
            else
            {
                if (isManualMode)
                {
                    StatusTappedCommand = new DelegateCommand(async () => await NavigationService.ClearStackAndNavigateAsync("ControlPage"));
                } else StatusTappedCommand = null;
            }
            
            
        }
    }
}
