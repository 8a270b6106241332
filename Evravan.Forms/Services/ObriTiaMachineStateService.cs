/*
 * Derives status-bar text and colour from the machine state combined with the SpsOutput1 bit
 * field, instead of motor current. The switch first normalises the state: the init, ready and
 * operating states all collapse to the init display, self_comissioning keeps its own display, and
 * everything else becomes the error display. Bits are then tested in a fixed priority, and the
 * first match replaces the whole result: bit 4 means running, bit 1 operating, bit 0 ready and bit
 * 5 off. fehlerstopp blocks every bit, and self_comissioning blocks all bits except bit 4.
 */
using Evravan.Forms.Models;
using Evravan.Forms.Styles;
using Prism.Ioc;
using System;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace Evravan.Forms.Services
{
    public class ObriTiaMachineStateService : IMachineStateService
    {
        private readonly ILanguageService _languageService;

        public ObriTiaMachineStateService(ILanguageService languageService)
        {
            _languageService = languageService;
        }

        /// <summary>
        /// Example: state betrieb with spsOutput1 = 35 (32+2+1). Bit 4 is clear (35 &amp; 16 = 0)
        /// and bit 1 is set, so the result is Operating on SystemBlue. With none of bits 0, 1, 4 or
        /// 5 set, betrieb shows the Init text.
        /// </summary>
        public MachineStateInfo GetTextAndColor(MachineState state, uint spsOutput1)
        {
            var machineStateInfo = new MachineStateInfo();
            switch (state)
            {
                case MachineState.parameter_verteilen:
                case MachineState.versionsinfo_verteilen:
                case MachineState.betriebsbereit:
                case MachineState.betrieb:
                case MachineState.parameter_reset:
                    // State is rewritten here, so subscribers see the normalised value rather than
                    // the device's state unless a bit check below overrides it.
                    machineStateInfo.State = MachineState.versionsinfo_verteilen;
                    machineStateInfo.BgColor = Colors.DarkGrey;
                    machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_Init");
                    break;
                case MachineState.self_comissioning:
                    machineStateInfo.State = MachineState.self_comissioning;
                    machineStateInfo.BgColor = Colors.DarkGrey;
                    machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_SelfCom");
                    break;
                default:
                    machineStateInfo.State = MachineState.fehlerstopp;
                    machineStateInfo.BgColor = Colors.Error;
                    machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_Error");
                    break;
            }

            // The order of these checks decides ties. For example, a value of 17, with bits 4 and
            // 0 both set, shows Running, never Ready.
            if (IsStateRunning(state, spsOutput1))
            {
                machineStateInfo.State = MachineState.running;
                machineStateInfo.BgColor = Colors.StatusBarRunningColor;
                machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_Running");
                return machineStateInfo;
            }
            if (IsStateOperating(state, spsOutput1))
            {
                machineStateInfo.State = MachineState.betrieb;
                machineStateInfo.BgColor = Colors.SystemBlue;
                machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_Operating");
                return machineStateInfo;
            }
            if (IsStateRdy(state, spsOutput1))
            {
                machineStateInfo.State = MachineState.betriebsbereit;
                machineStateInfo.BgColor = Colors.Warning;
                machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_Ready");
                return machineStateInfo;
            }
            if (IsStateOff(state, spsOutput1))
            {
                machineStateInfo.State = MachineState.off;
                machineStateInfo.BgColor = Colors.Success;
                machineStateInfo.Text = _languageService.GetUI("Statusbar_Status_Off");
                return machineStateInfo;
            }

            return machineStateInfo;
        }

        /// <summary>
        /// Unlike the three checks below, this one does not exclude self_comissioning, so bit 4
        /// shows Running during self-commissioning.
        /// </summary>
        private static bool IsStateRunning(MachineState state, uint spsOutput1)
        {
            return SpsOutput1Bit4IsSet(spsOutput1) && state != MachineState.fehlerstopp;
        }

        private static bool IsStateRdy(MachineState state, uint spsOutput1)
        {
            return SpsOutput1Bit0IsSet(spsOutput1) && state != MachineState.fehlerstopp && state != MachineState.self_comissioning;
        }

        private static bool IsStateOperating(MachineState state, uint spsOutput1)
        {
            return SpsOutput1Bit1IsSet(spsOutput1) && state != MachineState.fehlerstopp && state != MachineState.self_comissioning;
        }

        private static bool IsStateOff(MachineState state, uint spsOutput1)
        {
            return SpsOutput1Bit5IsSet(spsOutput1) && state != MachineState.fehlerstopp && state != MachineState.self_comissioning;
        }

        /// <summary>
        /// The masks 1, 2, 16 and 32 test bits 0, 1, 4 and 5 respectively.
        /// </summary>
        private static bool SpsOutput1Bit0IsSet(uint spsOutput1)
        {
            return (spsOutput1 & 1) != 0;
        }

        private static bool SpsOutput1Bit1IsSet(uint spsOutput1)
        {
            return (spsOutput1 & 2) != 0;
        }

        private static bool SpsOutput1Bit4IsSet(uint spsOutput1)
        {
            return (spsOutput1 & 16) != 0;
        }

        private static bool SpsOutput1Bit5IsSet(uint spsOutput1)
        {
            return (spsOutput1 & 32) != 0;
        }

        /// <summary>
        /// This emits only after both the state stream and SpsOutput1 have produced a value, then
        /// again on every new value from either.
        /// </summary>
        public IObservable<MachineStateInfo> GetTextAndColor()
        {
            var twin = IoC.Get<IDriveControlTwin>();
            return twin.MachineStateObservable.CombineLatest(twin.SpsOutput1, (machineState, spsOutput1) => (machineState, spsOutput1))
                 .Select(tuple => GetTextAndColor(tuple.machineState, tuple.spsOutput1));
        }
    }
}
