/*
 * Presents one drive parameter as a choice list and keeps the selection and the drive in step in
 * both directions. The constructor first loads the options from the parameter helper service. It
 * then starts a selection watcher that writes user choices to the active parameter set. Last, it
 * starts a device watcher that copies incoming parameter values back into Parameter and
 * SelectedItem. Parameter is the shared state the two watchers use to tell a device echo from a
 * user change, and a failed or rejected write shows one prebuilt error toast.
 */
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Evravan.Forms.ViewModels.Models
{
    public class DropDownParameterViewModel : AbstractParameterViewModel
    {
        private readonly IToast _errorToast;
        private readonly IParameterHelperService _parameterHelperService;
        private readonly IDriveControlTwin _driveControlTwin;
        private readonly IDisposable _selectedItemSubscription;
        private IDisposable _paramterSubscription;

        public ObservableCollection<DropDownParameterItemViewModel> Items { get; } = new ObservableCollection<DropDownParameterItemViewModel>();

        public DropDownParameterViewModel(
            Parameter parameter,
            ILanguageService languageService,
            IDriveControlTwin driveControlTwin,
            IToastService toastService,
            IParameterHelperService parameterHelperService,
            IExpertModeStatefulService expertModeStatefulService)
            : base(parameter, languageService, expertModeStatefulService)
        {
            _driveControlTwin = driveControlTwin;
            _parameterHelperService = parameterHelperService;
            _errorToast = toastService.CreateError(
                languageService.GetUI("Error_Title_Common"),
                languageService.GetUI("Popup_Error_SendingError"));

            // Options arrive asynchronously, and SetSelectedItem picks the first choice only once
            // the option stream completes.
            SetItems();

            // A non-null selection is written only if its index differs from Parameter's value for
            // the active set. A write that returns false or errors shows the error toast.
            _selectedItemSubscription =
            this.OnPropertyChanges(vm => vm.SelectedItem)
                .WhereNotNull()
                .CombineLatest(_driveControlTwin.ActiveParaSet, (item, paraset) => (item, paraset))
                .Where((data) => !IndexIsSameAsParameter(data))
                .SelectMany((data) => SetParameter(data.item, data.paraset))
                .WhereIsFalse()
                .LogError()
                .Schedule(CreateOn.NewThread)
                .Subscribe((_) => _errorToast.Show(), (_) => _errorToast.Show());

            SetParameterAndSelectedItem();
        }

        public void SetParameterAndSelectedItem()
        {
            _paramterSubscription = _driveControlTwin.Parameter
                                .LogError()
                                .Select((p) => p[Parameter.Index])
                                .CombineLatest(_driveControlTwin.ActiveParaSet, 
                                               (parameter, paraset) => (parameter, paraset))
                                .Schedule(CreateOn.NewThread, NextOn.UI)
                                .Subscribe((data) =>
                                {
                                    // This must come before SelectedItem is set, because
                                    // IndexIsSameAsParameter compares against this value, so a
                                    // selection made here matches and is not sent back to the
                                    // drive.
                                    Parameter = data.parameter;
                                    // The ActValue set reads ValueAct and any other set
                                    // reads ValueDef. The value is cast to int, so 2.7 selects the
                                    // option with index 2. If no option matches, the selection is
                                    // null and no write is sent.
                                    SelectedItem = Items.FirstOrDefault(x => x.Index == (int)(data.paraset == Paraset.ActValue ? data.parameter.ValueAct : data.parameter.ValueDef));
                                });
        }

        /// <summary>
        /// Compares the item's index with the value for the given set, truncated to int. For
        /// example, the ActValue set with ValueAct 3.0 and an item index of 3 gives true, so no
        /// write is sent.
        /// </summary>
        private bool IndexIsSameAsParameter((DropDownParameterItemViewModel, Paraset) data)
            => data.Item1.Index == (int)(data.Item2 == Paraset.ActValue ? Parameter.ValueAct : Parameter.ValueDef);

        private async Task<bool> SetParameter(DropDownParameterItemViewModel pitem, Paraset paraset)
            => await _driveControlTwin.SetParameter(Parameter, paraset, pitem.Index);

        private void SetItems()
        {
            // Requests option strings for the range from LimitLo to LimitHi, both truncated to
            // int, where each tuple is a title then an index. Entries with an empty title or one
            // containing NoValueSymbol are dropped, and the rest are added on the UI thread in
            // arrival order.
            _parameterHelperService.GetDropDownItemStrings((int)Parameter.LimitLo, (int)Parameter.LimitHi, Parameter.Index)
                .LogError()
                .Where((data) => !string.IsNullOrEmpty(data.Item1)
                              && !data.Item1.Contains(NoValueSymbol))
                .Select((data) => new DropDownParameterItemViewModel { Index = data.Item2, Title = data.Item1 })
                .Schedule(NextOn.UI)
                .Subscribe(
                    (data) =>
                    {
                        Items.Add(data);
                    },
                    SetSelectedItem);
        }

        private void SetSelectedItem()
        {
            // Takes only the currently active set and selects once, so a device value that arrived
            // before the options existed, and matched nothing then, still gets a selection. Later
            // changes come through the device watcher.
            _driveControlTwin.ActiveParaSet.Take(1)
                .Schedule(NextOn.UI)
                .Subscribe((activeParaSet) =>
                {
                    SelectedItem = Items.FirstOrDefault(x => x.Index == (int)(activeParaSet == Paraset.ActValue ? Parameter.ValueAct : Parameter.ValueDef));
                });
        }
        private DropDownParameterItemViewModel _selectedItem;

        public DropDownParameterItemViewModel SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        /// <summary>
        /// Stops both watchers before the base class is disposed.
        /// </summary>
        public override void Dispose()
        {
            _selectedItemSubscription?.Dispose();
            _paramterSubscription?.Dispose();
            base.Dispose();
        }
    }
}
