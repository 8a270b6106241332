/*
 * Drives the second commissioning page, which shows four popup parameter view models taken from
 * the twin's parameter dictionary. NextCommand is enabled only when each current value reaches its
 * parameter's lower limit. Every dictionary the twin publishes rebuilds all four view models and
 * then raises a property change for NextCommand, which makes the view fetch a new command and
 * re-evaluate CanExecute.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation;

namespace Evravan.Forms.ViewModels
{
    public class CommissioningTwoPageViewModel : BaseConnectedStateViewModel
    {
        #region fields

        private readonly IParameterFactory _parameterFactory;
        private PopupParameterViewModel _minimalFrequenz;
        private PopupParameterViewModel _maximalFrequenz;
        private PopupParameterViewModel _bremszeit;
        private PopupParameterViewModel _hochlaufzeit;

        #endregion

        #region commands

        /// <summary>
        /// Always enabled; clears the navigation stack before showing the home page.
        /// </summary>
        public DelegateCommand QuitCommand => new DelegateCommand(
            async () => await NavigationService.ClearStackAndNavigateAsync("HomePage"));

        /// <summary>
        /// Rebuilt on each read, so RaisePropertyChanged(nameof(NextCommand)) in
        /// SetParameterProperties is what updates its enabled state.
        /// </summary>
        public DelegateCommand NextCommand => new DelegateCommand(
            async () => await NavigationService.NavigateAsync("CommissioningChooseModePage"),
            NextCommandCanExecute);

        #endregion

        #region properties

        public PopupParameterViewModel MinimalFreqeunz
        {
            get => _minimalFrequenz;
            private set => SetProperty(ref _minimalFrequenz, value);
        }

        public PopupParameterViewModel MaximalFrequenz
        {
            get => _maximalFrequenz;
            private set => SetProperty(ref _maximalFrequenz, value);
        }

        public PopupParameterViewModel Bremszeit
        {
            get => _bremszeit;
            private set => SetProperty(ref _bremszeit, value);
        }

        public PopupParameterViewModel Hochlaufzeit
        {
            get => _hochlaufzeit;
            private set => SetProperty(ref _hochlaufzeit, value);
        }

        #endregion

        public CommissioningTwoPageViewModel(ILogger logger,
            ILanguageService languageService,
            ICustomNavigationService navigationService,
            IDriveControlTwin twin,
            IToastService toastService,
            IParameterFactory parameterFactory,
            IMachineStateService machineStateService) : base(logger, languageService, navigationService,
            twin, toastService, machineStateService)
        {
            _parameterFactory = parameterFactory;
        }

        #region functions

        /// <summary>
        /// No Take(1) here, so each parameter dictionary the twin publishes replaces the four view
        /// models; the method itself completes at once.
        /// </summary>
        public override Task StartAsync(INavigationParameters parametes)
        {
            Twin.Parameter.Subscribe(SetParameterProperties).DependsOn(this, "StartAsync");
            return Task.FromResult(0);
        }

        /// <summary>
        /// A key missing from the dictionary makes the indexer throw KeyNotFoundException before
        /// the later properties are replaced.
        /// </summary>
        private void SetParameterProperties(IDictionary<int, Parameter> parameterDic)
        {
            MinimalFreqeunz = _parameterFactory.CreatePopupViewModel(parameterDic[0]).DependsOn(this, "MinimalFreqeunz");
            MaximalFrequenz = _parameterFactory.CreatePopupViewModel(parameterDic[1]).DependsOn(this, "MaximalFrequenz");
            Bremszeit = _parameterFactory.CreatePopupViewModel(parameterDic[3]).DependsOn(this, "Bremszeit");
            Hochlaufzeit = _parameterFactory.CreatePopupViewModel(parameterDic[4]).DependsOn(this, "Hochlaufzeit");

            // Raised after all four assignments, so CanExecute sees the new view models together
            // rather than a partial set.
            RaisePropertyChanged(nameof(NextCommand));
        }

        /// <summary>
        /// Each value must be at or above its own LimitLo, so a value equal to the limit passes:
        /// with a LimitLo of 0, an ActValue of 0 enables the command. A null view model disables
        /// it, which is the state before the first dictionary arrives.
        /// </summary>
        private bool NextCommandCanExecute()
        {
            return MinimalFreqeunz != null && MinimalFreqeunz.ActValue >= MinimalFreqeunz.Parameter.LimitLo &&
                   MaximalFrequenz != null && MaximalFrequenz.ActValue >= MaximalFrequenz.Parameter.LimitLo &&
                   Bremszeit != null && Bremszeit.ActValue >= Bremszeit.Parameter.LimitLo &&
                   Hochlaufzeit != null && Hochlaufzeit.ActValue >= Hochlaufzeit.Parameter.LimitLo;
        }

        #endregion
    }
}
