/*
 * Shows live drive readings as two lists of title/value rows, and leaves out the rows the
 * controller type reported by the twin does not have. The constructor builds every row item once,
 * with a localized title and an empty value. StartAsync looks up the controller type info from the
 * twin's application type and fills LeftValues (inputs and outputs) and RightValues (process data,
 * plus the sps rows when supported). It then subscribes to the twin's observable streams. Each
 * stream handler turns raw numbers into text with units and writes it into the shared item
 * objects. On a stream error the handler logs it, and only for an SPF address error removes that
 * stream's rows from whichever list holds them.
 */
using Evravan.Forms.Exceptions;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Evravan.Forms.ViewModels
{
    /// <summary>
    /// Keeps one item object per reading for as long as the view model lives; the lists only hold
    /// references to these items, so removing a row never discards its item, and a later StartAsync
    /// can add it back.
    /// </summary>
    public class ActValuesPageViewModel : BaseHamburgerViewModel
    {
        private readonly IControllerTypeService _controllerTypeService;
        private readonly IProcessValueCalculatorService _processValueCalculator;

        /// <summary>
        /// Row items fed by the twin streams. The bool items carry on/off states, and the string
        /// items carry text that the Set methods below have already formatted with a unit. Each
        /// starts as false or an empty string until its first value arrives.
        /// </summary>
        private NameValueItemModel<bool> freigabe_le;
        private NameValueItemModel<bool> dig_in1;
        private NameValueItemModel<bool> dig_in2;
        private NameValueItemModel<bool> dig_in3;
        private NameValueItemModel<bool> dig_in4;
        private NameValueItemModel<bool> dig_in5;
        private NameValueItemModel<bool> sto1;
        private NameValueItemModel<bool> sto2;
        private NameValueItemModel<string> an_in_poti;
        private NameValueItemModel<string> an_in_1;
        private NameValueItemModel<string> an_in_2;
        private NameValueItemModel<string> process_value_1;
        private NameValueItemModel<string> process_value_2;
        private NameValueItemModel<bool> dig_out1;
        private NameValueItemModel<bool> dig_out2;
        private NameValueItemModel<bool> relais1;
        private NameValueItemModel<bool> relais2;
        private NameValueItemModel<bool> virt_out_1;
        private NameValueItemModel<string> an_out_1;
        private NameValueItemModel<string> sps_in_1;
        private NameValueItemModel<string> sps_in_2;
        private NameValueItemModel<string> sps_in_3;
        private NameValueItemModel<string> sps_in_4;
        private NameValueItemModel<string> sps_out_1;
        private NameValueItemModel<string> sps_out_2;
        private NameValueItemModel<string> sps_out_3;
        private NameValueItemModel<string> sps_out_4;
        private NameValueItemModel<string> f_soll;
        private NameValueItemModel<string> f_set;
        private NameValueItemModel<string> f_act_f;
        private NameValueItemModel<string> un;
        private NameValueItemModel<string> u_motor;
        private NameValueItemModel<string> i_motor;
        private NameValueItemModel<string> igbt_temp;
        private NameValueItemModel<string> innen_temp;
        private NameValueItemModel<string> ud;
        private NameValueItemModel<string> id;
        private NameValueItemModel<string> p_zk;
        private NameValueItemModel<string> drehzahl_u_min;
        private NameValueItemModel<string> torque;
        private NameValueItemModel<string> epower;
        private NameValueItemModel<string> pid_ist;
        private NameValueItemModel<string> pid_soll;
        private NameValueItemModel<string> bus_sollwert;
        private NameValueItemModel<string> bus_steuerwort;
        private NameValueItemModel<string> bus_statuswort;

        /// <summary>
        /// Filled by StartAsync from the twin's application type. SetLeftValues, SetRightValues and
        /// the sps check all read it, so it is null before StartAsync and none of them may run
        /// earlier.
        /// </summary>
        private ControllerTypeInfo _controllerType;

        protected override HmiParameterIndex HmiParameterIndexForPage => HmiParameterIndex.IstWerte;

        /// <summary>
        /// Input and output rows. SetLeftValues rebuilds this list, and
        /// RemoveValuesOnSpfErrorAddress can shrink it.
        /// </summary>
        public ObservableCollection<INameValueItemModel> LeftValues { get; } = new ObservableCollection<INameValueItemModel>();

        /// <summary>
        /// Process data rows, with the sps rows appended at the end only for controller types that
        /// have them.
        /// </summary>
        public ObservableCollection<INameValueItemModel> RightValues { get; } = new ObservableCollection<INameValueItemModel>();

        public ActValuesPageViewModel(ILogger logger, ICustomNavigationService navigationService, ILanguageService languageService, IDriveControlTwin twin, 
            IToastService toastService, IControllerTypeService controllerTypeService, IProcessValueCalculatorService processValueCalculator,
            IExpertModeStatefulService expertModeStatefulService, IMachineStateService machineStateService, INavigationBuilderService navigationBuilderService) :
            base(logger, languageService, navigationService, twin, toastService, expertModeStatefulService, machineStateService, navigationBuilderService)
        {
            _controllerTypeService = controllerTypeService;
            _processValueCalculator = processValueCalculator;

            // The items are built here, before any subscription exists, so every Set method and
            // error handler can write to them or remove them without null checks; titles are read
            // from LanguageService only at this point.
            CreateInOutValues();
            CreateProcessDataValues();
        }

        public override Task StartAsync(INavigationParameters parametes)
        {
            // Must come first, because both list builders and the sps check below read
            // _controllerType.
            _controllerType = _controllerTypeService.GetInfo(Twin.ApplType);

            // The list is cleared and rebuilt, so each StartAsync also restores rows that an
            // earlier address error removed.
            SetLeftValues();

            SetRightValues();

            // Subscriptions start only after both lists are filled, so an address error that
            // arrives at once still finds its rows to remove.
            SubscribeActData();

            // Subscribed only when SetRightValues also added the sps rows, which keeps the feeds
            // and the rows in step.
            if (_controllerType.HasSpsInputOutput)
                SubscribeSpsInputOutput();

            // No work is awaited, so an already completed task is returned.
            return Task.FromResult(0);
        }

        private void CreateInOutValues()
        {
            // Titles come from GetProtocol keys, and the values stay at their defaults until the
            // matching stream sends data.
            freigabe_le = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("input_5h"), Value = false };
            dig_in1 = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("input_1h"), Value = false };
            dig_in2 = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("input_2h"), Value = false };
            dig_in3 = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("input_3h"), Value = false };
            dig_in4 = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("input_4h"), Value = false };
            dig_in5 = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("input_fh"), Value = false };
            sto1 = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("sto_11h"), Value = false };
            sto2 = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("sto_12h"), Value = false };
            an_in_poti = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("input_23h"), Value = "" };
            an_in_1 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("input_7h"), Value = "" };
            an_in_2 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("input_8h"), Value = "" };
            process_value_1 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("infoanalog_5h"), Value = "" };
            process_value_2 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("infoanalog_6h"), Value = "" };
            dig_out1 = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("output_1h"), Value = false };
            dig_out2 = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("output_2h"), Value = false };
            relais1 = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("output_3h"), Value = false };
            relais2 = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("output_4h"), Value = false };
            virt_out_1 = new NameValueItemModel<bool> { Title = LanguageService.GetProtocol("output_5h"), Value = false };
            an_out_1 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("infoanalog_3h"), Value = "" };
            sps_in_1 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalint_a9h"), Value = "" };
            sps_in_2 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_aah"), Value = "" };
            sps_in_3 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_abh"), Value = "" };
            sps_in_4 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_ach"), Value = "" };
            sps_out_1 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalint_a5h"), Value = "" };
            sps_out_2 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_a6h"), Value = "" };
            sps_out_3 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_a7h"), Value = "" };
            sps_out_4 = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_a8h"), Value = "" };
        }

        private void CreateProcessDataValues()
        {
            // All process data items are strings because each value is shown together with its
            // unit.
            f_soll = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_4Eh"), Value = "" };
            f_set = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_68h"), Value = "" };
            f_act_f = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_49h"), Value = "" };
            un = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_60h"), Value = "" };
            u_motor = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_4Ah"), Value = "" };
            i_motor = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_4Bh"), Value = "" };
            igbt_temp = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_4Ch"), Value = "" };
            innen_temp = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_66h"), Value = "" };
            ud = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_4Dh"), Value = "" };
            id = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_62h"), Value = "" };
            p_zk = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_61h"), Value = "" };
            drehzahl_u_min = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_9Eh"), Value = "" };
            torque = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_65h"), Value = "" };
            epower = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_64h"), Value = "" };
            pid_ist = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_8Ah"), Value = "" };
            pid_soll = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_8Bh"), Value = "" };
            bus_sollwert = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalue_b8h"), Value = "" };
            bus_steuerwort = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalint_b9h"), Value = "" };
            bus_statuswort = new NameValueItemModel<string> { Title = LanguageService.GetProtocol("actvalint_98h"), Value = "" };
        }

        private void SetLeftValues()
        {
            // The adds below run in display order. Each count threshold adds rows up to that
            // count: DigitalIn = 3 adds dig_in1, dig_in2 and dig_in3 and skips dig_in4 and
            // dig_in5, while a count of 0 adds none of them.
            LeftValues.Clear();

            if (_controllerType.HasEnableHw)
                LeftValues.Add(freigabe_le);

            if (_controllerType.DigitalIn >= 1)
                LeftValues.Add(dig_in1);

            if (_controllerType.DigitalIn >= 2)
                LeftValues.Add(dig_in2);

            if (_controllerType.DigitalIn >= 3)
                LeftValues.Add(dig_in3);

            if (_controllerType.DigitalIn >= 4)
                LeftValues.Add(dig_in4);

            if (_controllerType.DigitalIn >= 5)
                LeftValues.Add(dig_in5);

            if (_controllerType.StoIn >= 1)
                LeftValues.Add(sto1);

            if (_controllerType.StoIn >= 2)
                LeftValues.Add(sto2);

            if (_controllerType.HasPoti)
                LeftValues.Add(an_in_poti);

            if (_controllerType.AnalogIn >= 1)
                LeftValues.Add(an_in_1);

            if (_controllerType.AnalogIn >= 2)
                LeftValues.Add(an_in_2);

            // The process value rows follow the analog input count. One input shows
            // process_value_1; two or more also show process_value_2.
            if (_controllerType.AnalogIn >= 1)
                LeftValues.Add(process_value_1);

            if (_controllerType.AnalogIn >= 2)
                LeftValues.Add(process_value_2);

            if (_controllerType.DigitalOut >= 1)
                LeftValues.Add(dig_out1);

            if (_controllerType.DigitalOut >= 2)
                LeftValues.Add(dig_out2);

            if (_controllerType.Relais >= 1)
                LeftValues.Add(relais1);

            if (_controllerType.Relais >= 2)
                LeftValues.Add(relais2);

            // Added for every controller type, with no condition.
            LeftValues.Add(virt_out_1);

            if (_controllerType.AnalogOut >= 1)
                LeftValues.Add(an_out_1);
        }

        private void SetRightValues()
        {
            // The nineteen rows below are listed for every controller type, in this order.
            RightValues.Clear();

            RightValues.Add(f_soll);
            RightValues.Add(f_set);
            RightValues.Add(f_act_f);
            RightValues.Add(un);
            RightValues.Add(u_motor);
            RightValues.Add(i_motor);
            RightValues.Add(igbt_temp);
            RightValues.Add(innen_temp);
            RightValues.Add(ud);
            RightValues.Add(id);
            RightValues.Add(p_zk);
            RightValues.Add(drehzahl_u_min);
            RightValues.Add(torque);
            RightValues.Add(epower);
            RightValues.Add(pid_ist);
            RightValues.Add(pid_soll);
            RightValues.Add(bus_sollwert);
            RightValues.Add(bus_steuerwort);
            RightValues.Add(bus_statuswort);

            // Uses the same flag as the subscription check in StartAsync, so sps rows are listed
            // only when their feeds are also subscribed.
            if (_controllerType.HasSpsInputOutput)
            {
                RightValues.Add(sps_in_1);
                RightValues.Add(sps_in_2);
                RightValues.Add(sps_in_3);
                RightValues.Add(sps_in_4);
                RightValues.Add(sps_out_1);
                RightValues.Add(sps_out_2);
                RightValues.Add(sps_out_3);
                RightValues.Add(sps_out_4);
            }
        }

        private void SubscribeActData()
        {
            SubscribeOutputs();
            SubscribeCustomOperatingData();
            SubscribeLOCDataIn();
            SubscribeDataFromPs();
            SubscribeLOCDataIn();
            SubscribeInfoAnalogInOut();

            // The process values come from the calculator service rather than from the twin, and
            // each value that arrives replaces the row's text as it is.
            _processValueCalculator.GetProcessValue1.Subscribe(value => process_value_1.Value = value)
                                                    .DependsOn(this, nameof(process_value_1));
            _processValueCalculator.GetProcessValue2.Subscribe(value => process_value_2.Value = value)
                                                    .DependsOn(this, nameof(process_value_2));
        }

        private void SubscribeOutputs()
        {
            // On error, the rows are removed only for an SPF address error. Any other error is
            // just logged, and the rows keep their last shown values.
            Twin.Outputs.Subscribe(SetOutputs, ex =>
            {
                Logger.LogError(ex, "Error while getting outputs!");

                RemoveValuesOnSpfErrorAddress(ex, freigabe_le, dig_out1, dig_out2, relais1, relais2, virt_out_1);
            }).DependsOn(this, nameof(SubscribeOutputs));
        }
        private void SetOutputs(Outputs data)
        {
            // The output flags are copied as they are, so no formatting step is needed for bool
            // rows.
            dig_out1.Value = data.Dig_Out1;
            dig_out2.Value = data.Dig_Out2;
            relais1.Value = data.Relais1;
            relais2.Value = data.Relais2;
            virt_out_1.Value = data.VirtOut1;
        }

        private void SubscribeLOCDataIn()
        {
            Twin.LOCDataIn.Subscribe(SetLocDataIn, ex =>
            {
                Logger.LogError(ex, "Error while getting loc data in!");

                // An address error on this feed removes the enable, digital input and poti rows
                // together.
                RemoveValuesOnSpfErrorAddress(ex, freigabe_le, dig_in1, dig_in2, dig_in3, dig_in4, dig_in5, an_in_poti);
            }).DependsOn(this, nameof(SubscribeLOCDataIn));
        }
        private void SetLocDataIn(LOCDataIn data)
        {
            freigabe_le.Value = data.freigabe_le;
            dig_in1.Value = data.dig_in1;
            dig_in2.Value = data.dig_in2;
            dig_in3.Value = data.dig_in3;
            dig_in4.Value = data.dig_in4;
            dig_in5.Value = data.dig_in5;
            // Formats with two decimals and a volt unit, so 3.456 becomes "3.46 V"; the decimal
            // separator follows the current culture.
            an_in_poti.Value = $"{data.an_in_poti:0.00} V";
        }

        private void SubscribeDataFromPs()
        {
            Twin.DataFromPs.Subscribe(SetDataFromPs, ex =>
            {
                Logger.LogError(ex, "Error while getting data from ps!");

                RemoveValuesOnSpfErrorAddress(ex, sto1, sto2, f_set, f_act_f, un, u_motor, i_motor, igbt_temp, innen_temp, ud, id, p_zk, torque, epower);
            }).DependsOn(this, nameof(SubscribeDataFromPs));
        }
        private void SetDataFromPs(DataFromPs data)
        {
            sto1.Value = data.mc_s.sto_info.STO_1;
            sto2.Value = data.mc_s.sto_info.STO_2;
            // The format pattern sets the shown precision: "0.0" rounds to one decimal and "0" to
            // a whole number. For example, f_set 49.96 gives "50.0 Hz" and un 230.6 gives "231 V".
            f_set.Value = $"{data.f_set:0.0} Hz";
            f_act_f.Value = $"{data.f_act_f:0.0} Hz";
            un.Value = $"{data.un:0} V";
            u_motor.Value = $"{data.u_motor:0} V";
            i_motor.Value = $"{data.i_motor:0.0} A";
            igbt_temp.Value = $"{data.igbt_temp:0.0} °C";
            innen_temp.Value = $"{data.innen_temp:0.0} °C";
            ud.Value = $"{data.ud:0} V";
            id.Value = $"{data.id:0.0} A";
            p_zk.Value = $"{data.p_zk:0} W";
            torque.Value = $"{data.torque:0.0} Nm";
            epower.Value = $"{data.epower:0} W";
        }

        private void SubscribeInfoAnalogInOut()
        {
            // CombineLatest emits only after InfoAnalogInOut, Parameter and ActiveParaSet have
            // each sent at least one value. After that it emits again whenever any of them sends a
            // new value, paired with the latest of the others. So a change of parameters or of the
            // active set reformats the analog inputs without a new reading.
            Twin.InfoAnalogInOut.CombineLatest(Twin.Parameter, (data, parameters) => (data: data, parameters: parameters))
                                .CombineLatest(Twin.ActiveParaSet, (tuple, paraset) => (tuple.data, tuple.parameters, paraset))
                                .Subscribe(triple =>
                                {
                                    var (data, parameters, paraset) = triple;

                                    SetInfoAnalogInOut(data, parameters, paraset);
                                }, ex =>
                                {
                                    // An error from any of the three combined sources ends up
                                    // here, so a failing parameter or set feed also removes the
                                    // analog rows.
                                    Logger.LogError(ex, "Error while getting info analog in out!");

                                    RemoveValuesOnSpfErrorAddress(ex, an_in_1, an_in_2, process_value_1, process_value_2, an_out_1);
                                }).DependsOn(this, nameof(SubscribeInfoAnalogInOut));
        }
        private void SetInfoAnalogInOut(InfoAnalogInOut data, IDictionary<int, Parameter> parameters, Paraset paraset)
        {
            // Both analog inputs are formatted using the parameter data, while the analog output
            // is always shown in volts.
            SetAin1(data, parameters, paraset);
            SetAin2(data, parameters, paraset);
            an_out_1.Value = $"{data.an_out_1:0.00} V";
        }
        private void SetAin1(InfoAnalogInOut data, IDictionary<int, Parameter> parameters, Paraset paraset)
        {
            // The value read from key 25 decides the unit. Exactly 1 shows volts; any other value
            // shows the raw reading doubled, as milliamps. For example, raw 4.5 gives "4.50 V" for
            // mode 1 and "9.00 mA" otherwise. A missing key makes the dictionary indexer throw
            // KeyNotFoundException.
            var mode = GetValue(parameters[25], paraset);
            an_in_1.Value = mode == 1f
                ? $"{data.an_in_1:0.00} V"
                : $"{data.an_in_1 * 2f:0.00} mA";
        }
        private void SetAin2(InfoAnalogInOut data, IDictionary<int, Parameter> parameters, Paraset paraset)
        {
            // Same rule as SetAin1, but with parameter key 34 and the second input's reading.
            var mode = GetValue(parameters[34], paraset);
            an_in_2.Value = mode == 1f
                ? $"{data.an_in_2:0.00} V"
                : $"{data.an_in_2 * 2f:0.00} mA";
        }

        private static float GetValue(Parameter parameter, Paraset paraset)
        {
            // Picks which stored copy of the parameter counts: ValueAct when the active set is
            // Paraset.ActValue, and ValueDef for every other set.
            return paraset == Paraset.ActValue
                ? parameter.ValueAct
                : parameter.ValueDef;
        }

        private void SubscribeCustomOperatingData()
        {
            Twin.CustomOperatingData.Subscribe(SetCustomOperatingData, ex =>
            {
                Logger.LogError(ex, "Error while getting custom operating data!");

                // An address error on this feed removes the rows filled from CustomOperatingData,
                // which sit in RightValues.
                RemoveValuesOnSpfErrorAddress(ex, f_soll, drehzahl_u_min, pid_ist, pid_soll, bus_sollwert, bus_statuswort, bus_steuerwort);
            }).DependsOn(this, nameof(SubscribeCustomOperatingData));
        }
        private void SetCustomOperatingData(CustomOperatingData data)
        {
            f_soll.Value = $"{data.f_soll:0.0} Hz";
            drehzahl_u_min.Value = $"{data.drehzahl_u_min:0} rpm";
            pid_ist.Value = $"{data.pid_ist:0.0} %";
            pid_soll.Value = $"{data.pid_soll:0.0} %";
            bus_sollwert.Value = $"{data.bus_sollwert:0.0} %";
            // The bus words are updated only from a non-null four-byte array. Otherwise the row
            // keeps its previous text, which stays empty until a valid array arrives.
            if (data.bus_steuerwort != null && data.bus_steuerwort.Length == 4)
                bus_steuerwort.Value = ByteArrayToString(data.bus_steuerwort) + "h";
            if (data.bus_statuswort != null && data.bus_statuswort.Length == 4)
                bus_statuswort.Value = ByteArrayToString(data.bus_statuswort) + "h";
        }

        private static string ByteArrayToString(IEnumerable<byte> data)
        {
            // Uses only the first two bytes, swapped so that the second byte is printed first,
            // each as two uppercase hex digits. For example, bytes 34 12 AA BB (hex) give "1234",
            // and the caller appends "h".
            return string.Join("", data.Take(2).Reverse().Select(b => b.ToString("X2")));
        }

        private void SubscribeSpsInputOutput()
        {
            // Each of the eight feeds writes the default string form of its value into its own
            // row. On an address error it removes only that row, so one failing feed does not hide
            // the others.
            Twin.SpsInput1.Subscribe(spsInput1 => sps_in_1.Value = $"{spsInput1}", ex =>
            {
                Logger.LogError(ex, "Error while getting sps input 1!");

                RemoveValuesOnSpfErrorAddress(ex, sps_in_1);
            }).DependsOn(this, "SpsInput1");

            Twin.SpsInput2.Subscribe(spsInput2 => sps_in_2.Value = $"{spsInput2}", ex =>
            {
                Logger.LogError(ex, "Error while getting sps input 2!");

                RemoveValuesOnSpfErrorAddress(ex, sps_in_2);
            }).DependsOn(this, "SpsInput2");

            Twin.SpsInput3.Subscribe(spsInput3 => sps_in_3.Value = $"{spsInput3}", ex =>
            {
                Logger.LogError(ex, "Error while getting sps input 3!");

                RemoveValuesOnSpfErrorAddress(ex, sps_in_3);
            }).DependsOn(this, "SpsInput3");

            Twin.SpsInput4.Subscribe(spsInput4 => sps_in_4.Value = $"{spsInput4}", ex =>
            {
                Logger.LogError(ex, "Error while getting sps input 4!");

                RemoveValuesOnSpfErrorAddress(ex, sps_in_4);
            }).DependsOn(this, "SpsInput4");

            Twin.SpsOutput1.Subscribe(spsOutput1 => sps_out_1.Value = $"{spsOutput1}", ex =>
            {
                Logger.LogError(ex, "Error while getting sps output 1!");

                RemoveValuesOnSpfErrorAddress(ex, sps_out_1);
            }).DependsOn(this, "SpsOutput1");

            Twin.SpsOutput2.Subscribe(spsOutput2 => sps_out_2.Value = $"{spsOutput2}", ex =>
            {
                Logger.LogError(ex, "Error while getting sps output 2!");

                RemoveValuesOnSpfErrorAddress(ex, sps_out_2);
            }).DependsOn(this, "SpsOutput2");

            Twin.SpsOutput3.Subscribe(spsOutput3 => sps_out_3.Value = $"{spsOutput3}", ex =>
            {
                Logger.LogError(ex, "Error while getting sps output 3!");

                RemoveValuesOnSpfErrorAddress(ex, sps_out_3);
            }).DependsOn(this, "SpsOutput3");

            Twin.SpsOutput4.Subscribe(spsOutput4 => sps_out_4.Value = $"{spsOutput4}", ex =>
            {
                Logger.LogError(ex, "Error while getting sps output 4!");

                RemoveValuesOnSpfErrorAddress(ex, sps_out_4);
            }).DependsOn(this, "SpsOutput4");
        }

        private void RemoveValuesOnSpfErrorAddress(Exception exception, params INameValueItemModel[] items)
        {
            // Any exception that is not an SpfErrorException stops here, after the caller has
            // already logged it.
            if (!(exception is SpfErrorException spf))
                return;

            // Only the address error removes rows; other SPF errors leave both lists as they are.
            if (spf.SpfError != DriveControlService.SPF_ERR_ADDRESS)
                return;

            // The loop walks the items array rather than the collection it removes from, so
            // removing inside the loop is allowed, and items that are not in the list are skipped.
            // Removed rows stay gone until StartAsync rebuilds the lists.
            foreach (var item in items.Where(LeftValues.Contains))
            {
                LeftValues.Remove(item);
            }

            foreach (var item in items.Where(RightValues.Contains))
            {
                RightValues.Remove(item);
            }
        }
    }
}
