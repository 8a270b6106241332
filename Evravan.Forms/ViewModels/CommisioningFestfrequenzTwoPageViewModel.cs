/*
 * Builds the final commissioning page model, which offers two dropdowns over parameter keys 7 and
 * 41 and a command that clears the navigation stack and returns to HomePage. StartAsync waits
 * until both the parameter dictionary and the active parameter set have emitted, keeps only that
 * first pair, and builds each dropdown from a fixed list of allowed indices. Before a dropdown is
 * created, the parameter's current value is read from its actual or default field, depending on
 * the active set. If that value lies outside the fixed list, it is appended as a non-choosable
 * item so the dropdown can still show it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace Evravan.Forms.ViewModels
{
    public class CommisioningFestfrequenzTwoPageViewModel : BaseConnectedStateViewModel
    {
        private readonly IParameterFactory _parameterFactory;
        private CustomItemsDropDownParameterViewModel _dropStartStopQuelle;
        private CustomItemsDropDownParameterViewModel _dropDrehRichtung;

        public DelegateCommand QuitCommand => new DelegateCommand(async () => await NavigationService.ClearStackAndNavigateAsync("HomePage"));
        public CustomItemsDropDownParameterViewModel DropStartStopQuelle 
        {
            get => _dropStartStopQuelle;
            private set => SetProperty(ref _dropStartStopQuelle, value);
        }
        public CustomItemsDropDownParameterViewModel DropDrehRichtung
        {
            get => _dropDrehRichtung;
            private set => SetProperty(ref _dropDrehRichtung, value);
        }

        public CommisioningFestfrequenzTwoPageViewModel(ILogger logger,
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
            // CombineLatest emits only once each source has produced a value. Take(1) then keeps
            // that first pair, so later changes to either the parameters or the active set do not
            // rebuild the dropdowns.
            Twin.Parameter.CombineLatest(Twin.ActiveParaSet, (parameterDic, paraset) => (parameterDic, paraset))
                .Take(1)
                .Subscribe(data =>
                {
                    (IDictionary<int, Parameter> parameterDic, Paraset paraset) = data;
                    SetDropStartStopQuelle(parameterDic, paraset);
                    SetDropDrehRichtung(parameterDic, paraset);
                });

            return Task.FromResult(0);
        } 

        private void SetDropStartStopQuelle(IDictionary<int, Parameter> parameterDic, Paraset paraset)
        {
            // The list keeps this order, not numeric order, so 9 and 11 precede 0, 1 and 2; any
            // appended value goes last.
            var dropStartStopQuelle = new List<DropDownParameterItemViewModel>
            {
                new DropDownParameterItemViewModel {Index = 9}, // Digital interfaces E05.4 --> MMC-B20
                new DropDownParameterItemViewModel {Index = 11}, // MinCl only start-stop E01.22 --> MMC-B20
                new DropDownParameterItemViewModel {Index = 0}, // Control Word E00.1 --> MMC-B20
                new DropDownParameterItemViewModel {Index = 1}, // Terminal X2 E01.1 --> MMC-B20
                new DropDownParameterItemViewModel {Index = 2}  // E01.15 --> MMC-B20
            };

            // Must run before the factory call below, because it may append to the list the
            // dropdown is built from.
            AddNotSelectableValueWhenNotInItems(parameterDic[7] /* Parameter P428  E00.7 ControlMethod --> MMC-B20  */, paraset, dropStartStopQuelle);
            DropStartStopQuelle = _parameterFactory.CreateCustomItemsDropDownParameterViewModel(parameterDic[7], dropStartStopQuelle) // P428  E00.7 ControlMethod --> MMC-B20 
                .DependsOn(this, nameof(DropStartStopQuelle));
        }

        /// <summary>
        /// Same pattern as SetDropStartStopQuelle, here with allowed indices 0 to 3 for key 41.
        /// </summary>
        private void SetDropDrehRichtung(IDictionary<int, Parameter> parameterDic, Paraset paraset)
        {
            var dropDrehrichtung = new List<DropDownParameterItemViewModel>
            {
                new DropDownParameterItemViewModel {Index = 0}, // Rotation right (CW) + E05.5 --> MMC-B20
                new DropDownParameterItemViewModel {Index = 1}, // Rotation left (CCW) + E05.6 --> MMC-B20
                new DropDownParameterItemViewModel {Index = 2}, // Terminal X1 /E01.11 --> MMC-B20
                new DropDownParameterItemViewModel {Index = 3}  // MMC direction of rotation activated E01.13 --> MMC-B20
            };

            AddNotSelectableValueWhenNotInItems(parameterDic[41] /* Parameter P462 E00.21  CtrlWordDecFrequ --> MMC-B20 */, paraset, dropDrehrichtung);
            DropDrehRichtung = _parameterFactory.CreateCustomItemsDropDownParameterViewModel(parameterDic[41], dropDrehrichtung)  // P462 E00.21  CtrlWordDecFrequ --> MMC-B20 
                .DependsOn(this, nameof(DropDrehRichtung));
        }

        /// <summary>
        /// Uses ValueAct when the active set is ActValue and ValueDef for any other Paraset value,
        /// cast to int for comparison with item indices.
        /// </summary>
        private static int GetValue(Parameter parameter, Paraset paraset)
        {
            return paraset == Paraset.ActValue ? (int) parameter.ValueAct : (int) parameter.ValueDef;
        }

        /// <summary>
        /// Leaves the list unchanged when the value is already an allowed index; otherwise it
        /// appends one item with that index and CanChoose false. For example, a key 7 value of 5 is
        /// not among 9, 11, 0, 1, 2, so an item with Index 5 is added at the end.
        /// </summary>
        private static void AddNotSelectableValueWhenNotInItems(Parameter parameter, Paraset paraset, ICollection<DropDownParameterItemViewModel> items)
        {
            var value = GetValue(parameter, paraset);
            if (items.Select(x => x.Index).Contains(value) == false)
            {
                items.Add(new DropDownParameterItemViewModel{Index = value, CanChoose = false});
            }
        }
    }
}
