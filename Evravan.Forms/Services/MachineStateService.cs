/*
 * Combines three live values into status-bar text and colour: the machine state, whether motor
 * current is above zero, and the manual-mode flag. CombineLatest emits nothing until every source
 * has produced a value; after that, any source's new value recomputes the result from the latest
 * of all three. The private overload starts from a base text and colour for the state, replaces it
 * when the motor runs, then wraps it for manual mode.
 */
using Evravan.Forms.Models;
using Evravan.Forms.Styles;
using Prism.Ioc;
using System;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace Evravan.Forms.Services
{
    public class MachineStateService : IMachineStateService
    {
        private readonly ILanguageService _languageService;

        public MachineStateService(ILanguageService languageService)
        {
            _languageService = languageService;
        }

        public IObservable<MachineStateInfo> GetTextAndColor()
        {
            var twin = IoC.Get<IDriveControlTwin>();
            // A motor counts as running when i_motor is strictly positive; zero or negative
            // current counts as not running.
            return twin.MachineStateObservable.CombineLatest(twin.DataFromPs.Select(dataFromPs => dataFromPs.i_motor > 0), (machineState, isRunning) => (machineState, isRunning))
                .CombineLatest(twin.IsInManualMode, (tuple, isInManualMode) => (tuple.machineState, tuple.isRunning, isInManualMode))
                 .Select(tuple => GetTextAndColor(tuple.machineState, tuple.isInManualMode, tuple.isRunning));
        }

        /// <summary>
        /// For example, state betrieb with the motor running in manual mode first gets
        /// Operating/Success, then Running/StatusBarRunningColor, and finally SystemBlue with the
        /// Running text passed into the manual-mode format string.
        /// </summary>
        private MachineStateInfo GetTextAndColor(MachineState state, bool manualMode, bool isRunning)
        {
            var machineStateInfo = new MachineStateInfo();
            switch (state)
            {
                case MachineState.parameter_verteilen:
                case MachineState.versionsinfo_verteilen:
                case MachineState.parameter_reset:
                    machineStateInfo.BgColor = Colors.DarkGrey;
                    machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_Init");
                    break;
                case MachineState.betriebsbereit:
                    machineStateInfo.BgColor = Colors.Warning;
                    machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_Ready");
                    break;
                case MachineState.betrieb:
                    machineStateInfo.BgColor = Colors.Success;
                    machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_Operating");
                    break;
                case MachineState.self_comissioning:
                    machineStateInfo.BgColor = Colors.DarkGrey;
                    machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_SelfCom");
                    break;
                // This default covers fehlerstopp and every other state not listed above, with the
                // Error colour and text.
                default:
                    machineStateInfo.BgColor = Colors.Error;
                    machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_Error");
                    break;
            }

            machineStateInfo.State = state;

            // The running override reports State as running even when the device reports another
            // state, except fehlerstopp, which keeps its error display.
            if (isRunning && state != MachineState.fehlerstopp)
            {
                machineStateInfo.State = MachineState.running;
                machineStateInfo.BgColor = Colors.StatusBarRunningColor;
                machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_Running");
            }

            if (!manualMode)
                return machineStateInfo;

            // In manual mode fehlerstopp keeps its Error colour, but its text is still wrapped in
            // the manual-mode format.
            if (state != MachineState.fehlerstopp)
                machineStateInfo.BgColor = Colors.SystemBlue;

            machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_OperatingManual", machineStateInfo.Text);
            return machineStateInfo;
        }
    }
}
