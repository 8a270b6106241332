/*
 * Shows a numeric drive parameter that is edited through an input popup. Tapping the item opens
 * the popup and writes the confirmed value, showing an error toast when the write fails or returns
 * false. Separately, a device watcher copies the latest parameter and active set into Parameter
 * and ActValue. Value and ValueWithoutPhyUnit are formatted from these on each read, either as a
 * number with an optional unit or, for units starting with "ipv4", as a dotted address.
 */
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Prism.Commands;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Evravan.Forms.ViewModels.Models
{
    public class PopupParameterViewModel : BasePopupParameterViewModel
    {
        private readonly IDriveControlTwin _driveControlTwin;
        private IDisposable _popupSubscription;
        private readonly IDisposable _actParasetSubscription;
        private readonly BehaviorSubject<Unit> _parameterValueChanged = new BehaviorSubject<Unit>(Unit.Default);

        public PopupParameterViewModel(
            Parameter parameter,
            ILanguageService languageService,
            IPopupService popupService,
            IInputValidation inputValidation,
            IToastService toastService,
            IDriveControlTwin driveControlTwin,
            IExpertModeStatefulService expertModeStatefulService,
            IParameterHelperService parameterHelperService)
            : base(parameter, languageService, inputValidation, expertModeStatefulService, parameterHelperService)
        {
            _driveControlTwin = driveControlTwin;
            var errorToast = toastService.CreateError(
                        languageService.GetUI("Error_Title_Common"),
                        languageService.GetUI("Popup_Error_SendingError"));

            // Each popup's value is sent once, to the set active when it is confirmed; the
            // subscription then completes. A cancelled popup sends nothing.
            ItemTapped = new DelegateCommand(() =>
            {
                _popupSubscription =
                    Observable.FromAsync(() => popupService.ShowInput(this))
                              .Where((result) => !result.Canceled)
                              .WithLatestFrom(_driveControlTwin.ActiveParaSet, (result, paraset) => (result, paraset))
                              .SelectMany(async (resultAndParaset) => await SetParameter(resultAndParaset.result.Result, resultAndParaset.paraset))
                              .WhereIsFalse()
                              .LogError()
                              .Schedule(CreateOn.NewThread)
                              .Subscribe((_) => errorToast.Show(), (_) => errorToast.Show());
            });
            // Picks this parameter's entry, by its index, from each device parameter snapshot.
            var parameterChanges = driveControlTwin.Parameter
                .Select((p) => p[parameter.Index]);
            // Refreshes ActValue on every parameter or active-set change. The ActValue set shows
            // ValueAct and other sets show ValueDef. Value is computed, so its change is raised by
            // hand.
            _actParasetSubscription = _driveControlTwin.ActiveParaSet.CombineLatest(parameterChanges, (paraset, deviceParameter) => (paraset, deviceParameter)).Schedule(NextOn.UI).Subscribe((data) =>
            {
                Parameter = data.deviceParameter;
                ActValue = data.paraset == Paraset.ActValue ? data.deviceParameter.ValueAct : data.deviceParameter.ValueDef;
                RaisePropertyChanged("Value");
            });
        }

        /// <summary>
        /// Returns the twin's success flag for writing value into the given set.
        /// </summary>
        private async Task<bool> SetParameter(float value, Paraset activeParaset)
            => await _driveControlTwin.SetParameter(Parameter, activeParaset, value);

        /// <summary>
        /// Disposes the last popup subscription, the device watcher and the subject, then the base.
        /// </summary>
        public override void Dispose()
        {
            _popupSubscription?.Dispose();
            _actParasetSubscription?.Dispose();
            _parameterValueChanged?.Dispose();
            base.Dispose();
        }

        public override string Value => GetValue();

        public override string ValueWithoutPhyUnit => GetValueWithoutPhyUnit();

        /// <summary>
        /// The unit on Parameter, not the PhyUnit property, decides IP formatting. Otherwise
        /// PhyUnit is appended after a space unless it is null or empty, so 12.5 with unit V gives
        /// "12.5 V".
        /// </summary>
        private string GetValue()
        {
            if (Parameter.PhyUnit.StartsWith("ipv4"))
                return GetIpFromFloat(ActValue);
            else
                return string.IsNullOrEmpty(PhyUnit) 
                ? $"{ ActValue }" 
                : $"{ ActValue } { PhyUnit }";
        }
        /// <summary>
        /// Same as Value but never appends a unit.
        /// </summary>
        private string GetValueWithoutPhyUnit()
        {
            if (Parameter.PhyUnit.StartsWith("ipv4"))
                return GetIpFromFloat(ActValue);
            else
                return $"{ ActValue }"; 
        }

        /// <summary>
        /// Takes the four bytes of the float's bit pattern as BitConverter returns them, in
        /// platform byte order, then reverses them and joins them with dots. So bytes b0 b1 b2 b3
        /// print as b3.b2.b1.b0, and on a little-endian platform the most significant byte comes
        /// first.
        /// </summary>
        private static string GetIpFromFloat(float actValue)
        {
            return string.Join(".", BitConverter.GetBytes(actValue).Reverse());
        }
    }
}
