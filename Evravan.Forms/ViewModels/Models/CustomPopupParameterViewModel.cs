/*
 * Popup parameter view model whose value is written by a function supplied by the caller, not
 * directly through the device twin. Tapping opens an input popup. A confirmed value goes to that
 * function together with the active parameter set, and a false result or an error shows a
 * sending-error toast. The displayed ActValue follows the active set and is read from the
 * parameter object given to the constructor.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using Prism.Commands;

namespace Evravan.Forms.ViewModels.Models
{
    public class CustomPopupParameterViewModel : BasePopupParameterViewModel
    {
        private readonly BehaviorSubject<Unit> _parameterValueChanged = new BehaviorSubject<Unit>(Unit.Default);
        /// <summary>
        /// Receives the entered value and the active set. Its true or false result decides whether
        /// the error toast appears.
        /// </summary>
        private readonly Func<float, Paraset, Task<bool>> _parameterSetFunction;

        private IDisposable _popupSubscription;
        private readonly IDisposable _actParasetSubscription;

        public CustomPopupParameterViewModel(Parameter parameter, Func<float, Paraset, Task<bool>> parameterSetFunction,
            ILanguageService languageService, IPopupService popupService,
            IInputValidation inputValidation, IToastService toastService, IDriveControlTwin driveControlTwin, IExpertModeStatefulService expertModeStatefulService, IParameterHelperService parameterHelperService) :
            base(parameter, languageService, inputValidation, expertModeStatefulService, parameterHelperService)
        {
            _parameterSetFunction = parameterSetFunction;

            var errorToast =
                toastService.CreateError(
                    languageService.GetUI("Error_Title_Common"),
                    languageService.GetUI("Popup_Error_SendingError")
                );

            ItemTapped = new DelegateCommand(() =>
            {
                // Each popup's value is sent once, to the set active when it is confirmed; the
                // subscription then completes.
                _popupSubscription = Observable.FromAsync(() => popupService.ShowInput(this))
                .Where(result => !result.Canceled)
                .WithLatestFrom(driveControlTwin.ActiveParaSet,
                    (result, paraset) => (result: result, paraset: paraset))
                .SelectMany(resultAndParaset => SetParameter(resultAndParaset.result.Result, resultAndParaset.paraset))
                .WhereIsFalse()
                .LogError()
                .Schedule(CreateOn.NewThread)
                .Subscribe(_ => errorToast.Show(), _ => errorToast.Show());
            });

            // Reads the constructor's parameter argument, not the Parameter property. With
            // ValueAct 5 and ValueDef 3, the ActValue set shows 5 and any other set shows 3, and
            // the value is re-picked on each change of the active set.
            _actParasetSubscription = driveControlTwin.ActiveParaSet.Subscribe(paraset => ActValue = paraset == Paraset.ActValue ? parameter.ValueAct : parameter.ValueDef);
        }

        private Task<bool> SetParameter(float value, Paraset activeParaset)
        {
            return _parameterSetFunction(value, activeParaset);
        }

        public override void Dispose()
        {
            _popupSubscription?.Dispose();
            _actParasetSubscription?.Dispose();
            _parameterValueChanged?.Dispose();
            base.Dispose();
        }
    }
}
