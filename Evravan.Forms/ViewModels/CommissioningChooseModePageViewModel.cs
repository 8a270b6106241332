/*
 * Lets the user pick a commissioning mode, writes a matching selection into a dropdown built from
 * parameter key 8, and navigates to the page for that mode. StartAsync must have finished before
 * NextCommand runs, because Navigate uses the dropdown that StartAsync creates.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation;

namespace Evravan.Forms.ViewModels
{
    public class CommissioningChooseModePageViewModel : BaseConnectedStateViewModel
    {
        private readonly IParameterFactory _parameterFactory;

        public DelegateCommand NextCommand => new DelegateCommand(async () => await Navigate());
        public ChooseMode Mode 
        {
            get => _mode;
            set => SetProperty(ref _mode, value);
        }

        /// <summary>
        /// Defaults to Frequenzstellbetrieb, so Navigate takes the first branch unless the view
        /// changes Mode.
        /// </summary>
        private ChooseMode _mode = ChooseMode.Frequenzstellbetrieb;

        public CommissioningChooseModePageViewModel(ILogger logger,
            ILanguageService languageService,
            ICustomNavigationService navigationService,
            IDriveControlTwin twin,
            IToastService toastService,
            IParameterFactory parameterFactory,
            IMachineStateService machineStateService) :
            base(logger, languageService, navigationService, twin, toastService, machineStateService)
        {
            _parameterFactory = parameterFactory;
        }

        public override async Task StartAsync(INavigationParameters parametes)
        {
            // Awaiting the Take(1) sequence yields the first dictionary, and its entry at key 8
            // becomes the dropdown's source.
            var parameter = await Twin.Parameter.Take(1).Select(p => p[8]); // Parameter P430 E00.8 EnableMethod (Freigabemethode)
                                                                           // für zwei Parlist unterschiedlich; bei Festfrequenzenbetreib E00.21 - und bei Frequenzstellbetrieb E00.20 verwendbar 

            _controlModeParameter = _parameterFactory.CreateDropdownViewModel(parameter)
                .DependsOn(this, nameof(_controlModeParameter));
        }


        /// <summary>
        /// Null until StartAsync completes, yet Navigate dereferences it.
        /// </summary>
        private DropDownParameterViewModel _controlModeParameter;

        private async Task Navigate()
        {
            // Any Mode other than Frequenzstellbetrieb takes the else branch. Selecting by
            // position assumes the dropdown has at least three items, and in both branches the
            // selection is written before navigating away.
            if (Mode == ChooseMode.Frequenzstellbetrieb)
            {
                _controlModeParameter.SelectedItem = _controlModeParameter.Items[0];
                await NavigationService.NavigateAsync("CommissioningFrequenzstellbetriebPage");
            }
            else
            {
                _controlModeParameter.SelectedItem = _controlModeParameter.Items[2];  // 01.27
                await NavigationService.NavigateAsync("CommisioningFestfrequenzOnePage");
            }
        }
    }
}
