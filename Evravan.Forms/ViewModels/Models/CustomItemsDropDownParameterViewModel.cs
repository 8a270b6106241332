/*
 * Shows a parameter as a drop-down of supplied items and keeps the selection and the device value
 * in step through a device twin. The constructor fills Items first and then wires two streams.
 * User selections are written to the device for the active parameter set, and device parameter
 * updates move the selection back. Both directions compare an item's Index with ValueAct or
 * ValueDef, depending on which set is active, so an index shared by several items needs special
 * handling. Dispose releases all three subscription holders.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;

namespace Evravan.Forms.ViewModels.Models
{
    public class CustomItemsDropDownParameterViewModel : AbstractParameterViewModel
    {
        /// <summary>
        /// These are the caller's items. All of them get titles filled in, but only those with
        /// CanChoose are added to Items.
        /// </summary>
        private readonly List<DropDownParameterItemViewModel> _items;
        /// <summary>
        /// Holds one subscription per item, created in SetItems.
        /// </summary>
        private readonly CompositeDisposable _itemSubscriptions = new CompositeDisposable();
        private readonly IDriveControlTwin _driveControlTwin;

        public ObservableCollection<DropDownParameterItemViewModel> Items { get; } = new ObservableCollection<DropDownParameterItemViewModel>();

        private readonly IDisposable _selectedItemSubscription;
        private readonly IDisposable _paramterSubscription;

        private DropDownParameterItemViewModel _selectedItem;

        public CustomItemsDropDownParameterViewModel(Parameter parameter, List<DropDownParameterItemViewModel> items, ILanguageService languageService, IDriveControlTwin driveControlTwin, IToastService toastService, IExpertModeStatefulService expertModeStatefulService) 
            : base(parameter, languageService, expertModeStatefulService)
        {
            _items = items;
            _driveControlTwin = driveControlTwin;

            var errorToast =
                toastService.CreateError(
                    languageService.GetUI("Error_Title_Common"),
                    languageService.GetUI("Popup_Error_SendingError")
                );

            SetItems();

            // Each selection is sent to the device once, to the set active at that time, unless
            // the device already holds its index and no other item shares that index (a selection
            // that follows the device value); the item's own Execute runs only after the
            // parameter write succeeded.
            _selectedItemSubscription = this.OnPropertyChanges(vm => vm.SelectedItem)
                .WhereNotNull()
                .WithLatestFrom(
                    _driveControlTwin.ActiveParaSet,
                    (item, paraset) => (item: item, paraset: paraset))
                .Where(data => !IndexIsSameAsParameter(data) || Items.Count(x => x.Index == data.item.Index) > 1)
                .SelectMany(async data =>
                {
                    var paramSet = await SetParameter(data.item, data.paraset);
                    // Execute runs only after a successful write. paramSet then takes Execute's
                    // result, so a failure in either step reaches the toast below.
                    if (paramSet)
                        paramSet =    await data.item.Execute(data.paraset);
                    return paramSet;
                })
                .WhereIsFalse()
                .LogError()
                .Schedule(CreateOn.NewThread)
                .Subscribe(_ => errorToast.Show(), _ => errorToast.Show());

            //set parameter-value when other parameter is selected
            _paramterSubscription = _driveControlTwin.Parameter
                .Select(p => p[Parameter.Index]).CombineLatest(
                    _driveControlTwin.ActiveParaSet,
                    (param, paraset) => (parameter: param, paraset: paraset))
                .Schedule(NextOn.UI)
                .Subscribe(data =>
                {
                    // Replaces the base Parameter with the fresh snapshot, so
                    // IndexIsSameAsParameter compares against current values. Name, Title and the
                    // limits are not recomputed.
                    Parameter = data.parameter;
                    // The selection stream above does not send this value back to the device.
                    UpdateSelectedItem((data.parameter, data.paraset));
                });
        }

        private void UpdateSelectedItem((Parameter parameter, Paraset paraset) data)
        {
            // The int cast truncates. ValueAct 2.0 selects the item with Index 2, and so would
            // 2.7.
            var selectedItems = Items.Where(x => x.Index == (int)(data.paraset == Paraset.ActValue
                                                    ? data.parameter.ValueAct
                                                    : data.parameter.ValueDef)).ToList();
            // With zero or several matches the selection stays unchanged, and only the count is
            // logged.
            if (selectedItems.Count == 1)
                SelectedItem = selectedItems.First();
            else
                IoC.Get<ILogger>().LogInformation($"Got {selectedItems.Count} possible selected items! Don't know which is the right one!");
        }

        private bool IndexIsSameAsParameter((DropDownParameterItemViewModel pitem, Paraset paraset) data)
        {
            // Uses the same truncating comparison as UpdateSelectedItem, against whichever
            // Parameter is held at the time of the call.
            return data.pitem.Index == (int)(data.paraset == Paraset.ActValue ? Parameter.ValueAct : Parameter.ValueDef);
        }

        private async Task<bool> SetParameter(DropDownParameterItemViewModel pitem, Paraset paraset)
        {
            return await _driveControlTwin.SetParameter(Parameter, paraset, pitem.Index);
        }

        private void SetItems()
        {
            foreach (var item in _items)
            {
                if (String.IsNullOrEmpty(item.Title))
                {
                    try
                    {
                        // A missing title is looked up by a key built from the parameter index and
                        // the item index; for example, parameter 12, item 3 gives "pvalue_12_3".
                        // If the lookup throws or returns NoValueSymbol, the undefined text is
                        // used.
                        item.Title = LanguageService.GetProtocol($"pvalue_{Parameter.Index}_{item.Index}");
                        if (item.Title == NoValueSymbol)
                        {
                            throw new Exception("Value is NoValueSymbol");
                        }
                    }
                    catch (Exception)
                    {
                        item.Title = LanguageService.GetUI("Commissioning_Parameter_Undefined");
                    }
                }
                
                // Each item is paired with the first active set only, and only once ActiveParaSet
                // has produced a value. SetSelectedItem runs before the CanChoose filter, so an
                // item left out of Items can still become SelectedItem.
                _itemSubscriptions.Add(Observable.Return(item)
                    .CombineLatest(_driveControlTwin.ActiveParaSet, (itm, paraset) => (itm, paraset))
                    .Take(1)
                    .Do(SetSelectedItem)
                    .Where(data => data.itm.CanChoose)
                    .Subscribe(data => Items.Add(data.itm)));
            }
        }
        
        private void SetSelectedItem((DropDownParameterItemViewModel itm, Paraset paraset) data)
        {
            if (IndexIsSameAsParameter(data))
                SelectedItem = data.itm;
        }

        public DropDownParameterItemViewModel SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public override void Dispose()
        {
            // Both streams are stopped before the per-item subscriptions are released.
            _selectedItemSubscription?.Dispose();
            _paramterSubscription?.Dispose();
            _itemSubscriptions?.Dispose();
            base.Dispose();
        }
    }
}
