/*
 * Builds a commissioning page model that reads the drive's parameter dictionary once, wraps one
 * entry as a three-choice dropdown and seven entries as popup editors, and shows only as many
 * editors as the dropdown's selection calls for. StartAsync takes the first parameter snapshot,
 * creates the dropdown and all seven editors, then fills FestfrequenzenValueParameters from the
 * dropdown's current index. After that, each non-null selection change refills the collection
 * through the same method. NextCommand continues to the page registered as
 * CommisioningFestfrequenzTwoPage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
    public class CommisioningFestfrequenzOnePageViewModel : BaseConnectedStateViewModel
    {
        private readonly IParameterFactory _parameterFactory;
        /// <summary>
        /// Dropdown built from parameter key 55; its selected Index decides how many of the FF
        /// editors are listed.
        /// </summary>
        private CustomItemsDropDownParameterViewModel _festfrequenzen;
        /// <summary>
        /// Popup editors for parameter keys 9 through 15, in order; all seven are always created
        /// together, even when fewer are shown.
        /// </summary>
        private PopupParameterViewModel _ff1;
        private PopupParameterViewModel _ff2;
        private PopupParameterViewModel _ff3;
        private PopupParameterViewModel _ff4;
        private PopupParameterViewModel _ff5;
        private PopupParameterViewModel _ff6;
        private PopupParameterViewModel _ff7;

        /// <summary>
        /// Navigates forward on the existing stack, whereas the next page's QuitCommand clears the
        /// stack.
        /// </summary>
        public DelegateCommand NextCommand => new DelegateCommand(async () => await NavigationService.NavigateAsync("CommisioningFestfrequenzTwoPage"));
        public CustomItemsDropDownParameterViewModel Festfrequenzen 
        {
            get => _festfrequenzen;
            private set => SetProperty(ref _festfrequenzen, value);
        }
        public PopupParameterViewModel FF1 
        {
            get => _ff1;
            private set => SetProperty(ref _ff1, value);
        }
        public PopupParameterViewModel FF2
        {
            get => _ff2;
            private set => SetProperty(ref _ff2, value);
        }
        public PopupParameterViewModel FF3
        {
            get => _ff3;
            private set => SetProperty(ref _ff3, value);
        }
        public PopupParameterViewModel FF4
        {
            get => _ff4;
            private set => SetProperty(ref _ff4, value);
        }
        public PopupParameterViewModel FF5
        {
            get => _ff5;
            private set => SetProperty(ref _ff5, value);
        }
        public PopupParameterViewModel FF6
        {
            get => _ff6;
            private set => SetProperty(ref _ff6, value);
        }
        public PopupParameterViewModel FF7
        {
            get => _ff7;
            private set => SetProperty(ref _ff7, value);
        }
        /// <summary>
        /// Bound list of the editors currently shown; it is cleared and refilled in place, so
        /// bindings keep the same getter-only instance.
        /// </summary>
        public ObservableCollection<PopupParameterViewModel> FestfrequenzenValueParameters { get; } = new ObservableCollection<PopupParameterViewModel>();

        public CommisioningFestfrequenzOnePageViewModel(ILogger logger,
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

        public override Task StartAsync(INavigationParameters parametes)
        {
            // Only the first emitted dictionary is used, so later parameter updates do not rebuild
            // the editors. The three calls must run in this order, because the last one reads
            // Festfrequenzen and the FF properties that the first two assign.
            Twin.Parameter.Take(1).Subscribe(parameterDic =>
            {
                SetFestfrequenzenParameter(parameterDic);
                SetFestfrequenzen(parameterDic);
                SetFestfrequenzenValueParameters(Festfrequenzen.SelectedItem.Index);
            });

            // This chain reads Festfrequenzen, which is assigned inside the callback above, so it
            // relies on that first emission having been delivered by this point. Null selections
            // are dropped, and each new Index goes to SetFestfrequenzenValueParameters.
            Festfrequenzen.OnPropertyChanges(it => it.SelectedItem)
                .WhereNotNull()
                .Select(it => it.Index)
                .Subscribe(SetFestfrequenzenValueParameters)
                .DependsOn(this, nameof(Festfrequenzen.SelectedItem));

            return Task.FromResult(0);
        }

        private void SetFestfrequenzenParameter(IDictionary<int, Parameter> parameterDic)
        {
            // Only indices 0 to 2 are offered, matching the three cases that
            // MapIndexToNeededFrequenciesCount handles explicitly.
            var dropFestfrequenzen = new List<DropDownParameterItemViewModel>
            {
                new DropDownParameterItemViewModel {Index = 0}, // ControlMode E01.27 --> MMC-B20
                new DropDownParameterItemViewModel {Index = 1},
                new DropDownParameterItemViewModel {Index = 2}
            };

            // Reads key 55 with the indexer, so a dictionary without that key throws
            // KeyNotFoundException.
            Festfrequenzen = _parameterFactory.CreateCustomItemsDropDownParameterViewModel(parameterDic[55], dropFestfrequenzen) // E01.27 ControlMode --> MMC-B20
                .DependsOn(this, nameof(Festfrequenzen));
        }

        private void SetFestfrequenzen(IDictionary<int, Parameter> parameterDic)
        {
            FF1 = _parameterFactory.CreatePopupViewModel(parameterDic[9]).DependsOn(this, nameof(FF1));
            FF2 = _parameterFactory.CreatePopupViewModel(parameterDic[10]).DependsOn(this, nameof(FF2));
            FF3 = _parameterFactory.CreatePopupViewModel(parameterDic[11]).DependsOn(this, nameof(FF3));
            FF4 = _parameterFactory.CreatePopupViewModel(parameterDic[12]).DependsOn(this, nameof(FF4));
            FF5 = _parameterFactory.CreatePopupViewModel(parameterDic[13]).DependsOn(this, nameof(FF5));
            FF6 = _parameterFactory.CreatePopupViewModel(parameterDic[14]).DependsOn(this, nameof(FF6));
            FF7 = _parameterFactory.CreatePopupViewModel(parameterDic[15]).DependsOn(this, nameof(FF7));
        }

        /// <summary>
        /// Turns a dropdown index into a prefix of FF1 to FF7. A count of 1 keeps FF1, a count of 3
        /// keeps FF1 to FF3, and any other count keeps all seven. For example, index 1 maps to 3,
        /// so the list becomes FF1, FF2, FF3.
        /// </summary>
        private void SetFestfrequenzenValueParameters(int i)
        {
            var count = MapIndexToNeededFrequenciesCount(i);

            // Clearing first keeps repeated selection changes from stacking duplicate editors.
            FestfrequenzenValueParameters.Clear();

            FestfrequenzenValueParameters.Add(FF1);

            if (count == 1) return;

            FestfrequenzenValueParameters.Add(FF2);
            FestfrequenzenValueParameters.Add(FF3);

            if (count == 3) return;

            FestfrequenzenValueParameters.Add(FF4);
            FestfrequenzenValueParameters.Add(FF5);
            FestfrequenzenValueParameters.Add(FF6);
            FestfrequenzenValueParameters.Add(FF7);
        }

        /// <summary>
        /// Any index outside 0 to 2 falls back to a single frequency, the same result as index 0.
        /// </summary>
        private int MapIndexToNeededFrequenciesCount(int i)
        {
            //01.27 MMC-B20
            switch(i)
            {
                case 0:     //1 Festfrequenz mit 1 Bit aktiv
                    return 1;
                case 1:     //3 Festfrequenzen mit 1 Bit aktiv
                    return 3;
                case 2:     //7 Festfrequenzen mit 3 Bit aktiv
                    return 7;
                default:
                    return 1;
            }
        }
    }
}
