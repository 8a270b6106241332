/*
 * Builds three dropdown view models for a commissioning page from the twin's parameter dictionary
 * and its active parameter set. On start it waits for the first combined value of the parameters
 * and the active paraset, then builds dropdowns for parameters 5, 7 and 41. Some dropdown items
 * carry an Execute callback that writes further parameters (25 and 26, or 41) in the chosen
 * paraset. If a parameter's current value matches none of the offered indices, that value is
 * appended as an item that cannot be chosen, so the dropdown can still show it.
 */
using System;
using System.Collections.Generic;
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
    public class CommissioningFrequenzstellbetriebPageViewModel :
        BaseConnectedStateViewModel
    {
        public CommissioningFrequenzstellbetriebPageViewModel(
            ILogger logger,
            ILanguageService languageService,
            ICustomNavigationService navigationService,
            IDriveControlTwin twin,
            IToastService toastService,
            IParameterFactory parameterFactory,
            IMachineStateService machineStateService) : base(
            logger,
            languageService,
            navigationService,
            twin,
            toastService,
            machineStateService)

        {
            _parameterFactory = parameterFactory;

        }


        /// <summary>
        /// The expression body builds a new command on every read of the property; running it
        /// clears the navigation stack and navigates to "HomePage".
        /// </summary>
        public DelegateCommand FinishCommand => new DelegateCommand(async () => await NavigationService.ClearStackAndNavigateAsync("HomePage"));

        private CustomItemsDropDownParameterViewModel _dropSollwertQuelle;
        public CustomItemsDropDownParameterViewModel DropSollwertQuelle
        {
            get => _dropSollwertQuelle;
            private set => SetProperty(ref _dropSollwertQuelle, value);
        }
        private CustomItemsDropDownParameterViewModel _dropStartStopQuelle;
        public CustomItemsDropDownParameterViewModel DropStartStopQuelle
        {
            get => _dropStartStopQuelle;
            private set => SetProperty(ref _dropStartStopQuelle, value);
        }
        private CustomItemsDropDownParameterViewModel _dropDrehRichtung;
        private readonly IParameterFactory _parameterFactory;

        public CustomItemsDropDownParameterViewModel DropDrehRichtung
        {
            get => _dropDrehRichtung;
            private set => SetProperty(ref _dropDrehRichtung, value);
        }

        #region OverrideMethods
        public override Task StartAsync(INavigationParameters parametes)
        {
            // CombineLatest emits only after both sources have emitted at least once, and Take(1)
            // keeps just that first pair, so later parameter updates do not rebuild the dropdowns.
            // The method returns a completed task without waiting for this emission, so the
            // dropdown properties can still be null when it returns.
            Twin.Parameter.CombineLatest(Twin.ActiveParaSet, (parameterDic, paraset) => (parameterDic, paraset))
                .Take(1)
                .Subscribe(data =>
                {
                    var (parameterDic, paraset) = data;
                    CreateDropSollwertQuelle(parameterDic, paraset);
                    CreateDropStartStopQuelle(parameterDic, paraset);
                    CreateDropDrehRichtung(parameterDic, paraset);
                });

            return Task.FromResult(0);
        }

        #endregion



        private void CreateDropSollwertQuelle(IDictionary<int, Parameter> parameterDic, Paraset paraset1)
        {
            // Indices 3 and 0 and the first index 1 item all write 0 to parameter 25 and 0 to
            // parameter 26. The second index 1 item, told apart only by its title, writes 1 and
            // 20. For example, choosing the Custom2 entry sets 25 = 1 and then 26 = 20.
            var dropDownItems = new List<DropDownParameterItemViewModel>
            {
                new DropDownParameterItemViewModel
                {
                    Index = 3,
                    Execute = paraset => Set25And26(paraset, parameterDic, 0, 0)
                },
                new DropDownParameterItemViewModel
                {
                    Index = 0,
                    Execute = paraset => Set25And26(paraset, parameterDic, 0, 0)
                },
                new DropDownParameterItemViewModel
                {
                    Index = 1,
                    Title = LanguageService.GetUI(
                    "Commissioning_Frequenzstellbetrieb_Sollwertquelle_Custom1"),
                    Execute = paraset => Set25And26(paraset, parameterDic, 0, 0)
                },
                new DropDownParameterItemViewModel
                {
                    Index = 1,
                    Title = LanguageService.GetUI(
                    "Commissioning_Frequenzstellbetrieb_Sollwertquelle_Custom2"),
                    Execute = paraset => Set25And26(paraset, parameterDic, 1, 20)
                },
            };

            // This runs before the factory call so that any non-choosable item is already in the
            // list the factory receives.
            AddNotSelectableValueWhenNotInItems(parameterDic[5], paraset1, dropDownItems);
            DropSollwertQuelle =
                _parameterFactory.CreateCustomItemsDropDownParameterViewModel(parameterDic[5], dropDownItems)
                    .DependsOn(this, nameof(DropSollwertQuelle));
        }

        /// <summary>
        /// Parameter 26 is written only if the write to 25 succeeded, so a failed first write
        /// leaves 26 unchanged. The result is false if either write fails.
        /// </summary>
        private async Task<bool> Set25And26(Paraset paraset, IDictionary<int, Parameter> parameterDic, float val25, float val26)
        {
            var result = await Twin.SetParameter(parameterDic[25], paraset, val25);
            if (result)
            {
                result = await Twin.SetParameter(parameterDic[26], paraset, val26);
            }

            return result;
        }


        private void CreateDropStartStopQuelle(IDictionary<int, Parameter> parameterDic, Paraset paraset1)
        {
            // Only the index 8 item has an action: it also sets parameter 41 to 0 in the same
            // paraset. The other items carry no extra write.
            var dropDownItems = new List<DropDownParameterItemViewModel>
            {
                new DropDownParameterItemViewModel {Index = 9},
                new DropDownParameterItemViewModel {Index = 0},
                new DropDownParameterItemViewModel {Index = 1},
                new DropDownParameterItemViewModel {Index = 2},
                new DropDownParameterItemViewModel {Index = 8, Execute = async paraset => {
                    return await Twin.SetParameter(parameterDic[41], paraset, 0);
                }},
                new DropDownParameterItemViewModel {Index = 14},
            };

            AddNotSelectableValueWhenNotInItems(parameterDic[7], paraset1, dropDownItems);
            DropStartStopQuelle =
                _parameterFactory.CreateCustomItemsDropDownParameterViewModel(parameterDic[7], dropDownItems)
                    .DependsOn(this, nameof(DropStartStopQuelle));
        }

        private void CreateDropDrehRichtung(IDictionary<int, Parameter> parameterDic, Paraset paraset)
        {
            var dropDownItems = new List<DropDownParameterItemViewModel>
            {
                new DropDownParameterItemViewModel {Index = 0},
                new DropDownParameterItemViewModel {Index = 3},
                new DropDownParameterItemViewModel {Index = 4},
                new DropDownParameterItemViewModel {Index = 5},
            };

            // The rotation dropdown edits parameter 41, which the index 8 start/stop item also
            // overwrites with 0.
            AddNotSelectableValueWhenNotInItems(parameterDic[41], paraset, dropDownItems);
            DropDrehRichtung =
                _parameterFactory.CreateCustomItemsDropDownParameterViewModel(parameterDic[41], dropDownItems)
                .DependsOn(this, nameof(DropDrehRichtung));
        }

        private static int GetValue(Parameter parameter, Paraset paraset)
        {
            // ActValue reads ValueAct, and every other paraset reads ValueDef. The int cast means
            // a fractional stored value is compared by its integer part.
            return paraset == Paraset.ActValue ? (int)parameter.ValueAct : (int)parameter.ValueDef;
        }

        private static void AddNotSelectableValueWhenNotInItems(Parameter parameter, Paraset paraset,
            ICollection<DropDownParameterItemViewModel> items)
        {
            var value = GetValue(parameter, paraset);

            // Example: if parameter 41 holds 2, which is not in {0, 3, 4, 5}, an item with Index 2
            // and CanChoose false is appended. A value already present adds nothing.
            if (!items.Select(x => x.Index).Contains(value))
            {
                items.Add(new DropDownParameterItemViewModel { Index = value, CanChoose = false });
            }
        }
    }
}
