/*
 * View model for a drive control page where the user picks a setpoint on a slider, gates manual
 * control with two switches and starts or stops the motor. StartAsync wires reactive subscriptions
 * to the device twin: parameters build the two dropdowns and the slider limits, live data fills
 * the value rows, and a timer resends the setpoint. The setpoint and its limits are kept
 * internally in the device range and exposed to the slider as -1000..1000 through Map. Setpoint,
 * limits and both switch states are static fields, so they are shared by every instance and
 * survive navigation until Reset clears the switches.
 */
using System;
using System.Collections;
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
using Math = System.Math;

namespace Evravan.Forms.ViewModels
{
    public class ControlPageViewModel : BaseHamburgerViewModel
    {
        /// <summary>
        /// Quiet time after the last ActValue change before the setpoint is sent early; each new
        /// change restarts the window.
        /// </summary>
        private static readonly TimeSpan ThrottleActValueChange = TimeSpan.FromMilliseconds(200);
        /// <summary>
        /// Keys into the twin's parameter dictionary; the two speed entries set the slider limits
        /// and the other two build the dropdowns.
        /// </summary>
        private const int LowSpeedParameterIdx = 0;
        private const int HighSpeedParameterIdx = 1;
        private const int SoftwareParameterIdx = 7;
        private const int SollwertParameterIdx = 5;
        /// <summary>
        /// Dropdown item indexes that select the MMI/PC source; compared against
        /// SelectedItem.Index.
        /// </summary>
        private const int SollwertQuelleMmiPcItem = 3;
        private const int SoftwareQuelleMmiPcItem = 14;
        private readonly IParameterFactory _parameterFactory;
        private readonly IControlWarningService _controlWarningService;
        private readonly IIntervalService _intervalService;
        private static float _actValue;
        private static float _min;
        /// <summary>
        /// Start at 0..1 to match the placeholder parameter built in
        /// CreateCurrentValueViewModelIfNotExists until UpdateLimits replaces them.
        /// </summary>
        private static float _max = 1.0f;
        private readonly NameValueItemModel<string> _fActF;
        private readonly NameValueItemModel<string> _drehzahlUMin;
        private DropDownParameterViewModel _parameterSollwert;
        private DropDownParameterViewModel _parameterSoftware;
        private CustomPopupParameterViewModel _currentValue;
        private static bool _switchApproval;
        private static bool _switchSollwert;
        private bool _isManualRunning;

        protected override HmiParameterIndex HmiParameterIndexForPage => HmiParameterIndex.Steuern;

        public DropDownParameterViewModel ParameterSollwert
        {
            get => _parameterSollwert;
            private set => SetProperty(ref _parameterSollwert, value);
        }

        public DropDownParameterViewModel ParameterSoftware
        {
            get => _parameterSoftware;
            private set => SetProperty(ref _parameterSoftware, value);
        }

        public CustomPopupParameterViewModel CurrentValue
        {
            get => _currentValue;
            private set => SetProperty(ref _currentValue, value);
        }

        /// <summary>
        /// Slider-facing value in -1000..1000, stored in _actValue in the device range. With limits
        /// -50..50, setting 500 gives (1500/2000)*100-50 = 25, and reading maps 25 back to 500.
        /// </summary>
        public float ActValue
        {
            set
            {
                var mapped = Map(value, -1000.0f, 1000.0f, _min, _max);
                // Kept to two decimals so tiny slider movements near a value do not keep raising
                // changes.
                mapped = (float)Math.Round(mapped, 2);
                SetProperty(ref _actValue, mapped);
            }

            get
            {
                return Map(_actValue, _min, _max, -1000.0f, 1000.0f);
            }
        }

        /// <summary>
        /// Linear rescale that first clamps val into fromLow..fromHigh, so out-of-range input lands
        /// on the nearest end. A source range narrower than 0.01 returns toLow to avoid dividing by
        /// almost zero.
        /// </summary>
        private static float Map(float val, float fromLow, float fromHigh, float toLow, float toHigh)
        {
            if (Math.Abs(fromLow - fromHigh) < 0.01f)
                return toLow;
            if (val < fromLow)
                val = fromLow;
            if (val > fromHigh)
                val = fromHigh;

            return ((val - fromLow) / (fromHigh - fromLow)) * (toHigh - toLow) + toLow;
        }

        public bool SwitchApproval
        {
            get => _switchApproval;
            // Set is routed through an async check, so the stored value may change only after a
            // warning confirmation, or not at all.
            set => CheckSwitchApprovalValue(value);
        }

        public bool SwitchSollwert
        {
            get => _switchSollwert;
            set => CheckSwitchSollwert(value);
        }

        /// <summary>
        /// Mirrors the twin's motor-started stream; each change also refreshes the two focus flags
        /// that depend on it.
        /// </summary>
        public bool IsManualRunning
        {
            get => _isManualRunning;
            private set
            {
                SetProperty(ref _isManualRunning, value);
                RaisePropertyChanged(nameof(FocusStartCommand));
                RaisePropertyChanged(nameof(FocusStopCommand));
            }
        }

        /// <summary>
        /// Exactly one of the two focus flags is true while the buttons are enabled, pointing the
        /// user to the action that applies to the current motor state.
        /// </summary>
        public bool FocusStartCommand => !IsManualRunning && StartAndStopButtonsEnabled();
        public bool FocusStopCommand => IsManualRunning && StartAndStopButtonsEnabled();


        /// <summary>
        /// A new command is built on every get, so raising a property change for it makes the view
        /// fetch a fresh instance whose CanExecute reflects the current state.
        /// </summary>
        public DelegateCommand StopCommand =>
            new DelegateCommand(
                async () =>
                {
                    try
                    {
                        // Sent on a new thread and awaited; a failure is only logged and the page
                        // state is not changed.
                        await Twin.SetControlWord(BusControlWord.Stop).Schedule(CreateOn.NewThread);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "Can't send stop command!");
                    }
                }, StartAndStopButtonsEnabled);

        public DelegateCommand StartCommand =>
            new DelegateCommand(
                async () =>
                {
                    try
                    {
                        await Twin.SetControlWord(BusControlWord.Start).Schedule(CreateOn.NewThread);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "Can't send start command!");
                    }
                }, StartAndStopButtonsEnabled);

        /// <summary>
        /// Zero on the -1000..1000 scale is the middle of the range, which is a setpoint of 0
        /// because the limits are symmetric.
        /// </summary>
        public DelegateCommand ResetCurrentValueCommand =>
            new DelegateCommand(() => { ActValue = 0f; });

        public ObservableCollection<INameValueItemModel> Values { get; } =
            new ObservableCollection<INameValueItemModel>();

        public ControlPageViewModel(
            ILogger logger,
            ICustomNavigationService navigationService,
            ILanguageService languageService,
            IDriveControlTwin twin,
            IToastService toastService,
            IControlWarningService controlWarningService,
            IParameterFactory parameterFactory,
            IIntervalService intervalService,
            IExpertModeStatefulService expertModeStatefulService,
            IMachineStateService machineStateService,
            INavigationBuilderService navigationBuilderService) : base(logger, languageService, navigationService,
            twin, toastService, expertModeStatefulService, machineStateService, navigationBuilderService)
        {
            _parameterFactory = parameterFactory;
            _intervalService = intervalService;
            _controlWarningService = controlWarningService;

            // Must run before StartAsync, which writes to CurrentValue without a null check.
            CreateCurrentValueViewModelIfNotExists();

            _fActF = new NameValueItemModel<string>
            {
                Title = LanguageService.GetProtocol("actvalue_49h"),
                Value = ""
            };

            _drehzahlUMin = new NameValueItemModel<string>
            {
                Title = LanguageService.GetProtocol("actvalue_9Eh"),
                Value = ""
            };

            Values.Add(_fActF);
            Values.Add(_drehzahlUMin);
        }

        private void CreateCurrentValueViewModelIfNotExists()
        {
            if (CurrentValue != null)
                return;
            // Limits here are temporary; UpdateLimits overwrites them once the twin reports its
            // parameters.
            var placeholderParameter = new Parameter
            {
                PhyUnit = "Hz",
                LimitLo = 0,
                LimitHi = 1
            };
            CurrentValue =
                _parameterFactory.CreateCustomPopupParameterViewModel(placeholderParameter, ParameterSetFunction);
            CurrentValue.Title = LanguageService.GetProtocol("actvalue_4Eh");
        }

        /// <summary>
        /// Formats live readings into the two rows in Values, rpm with no decimals and frequency
        /// with one.
        /// </summary>
        private void SubscribeActData()
        {
            Twin.CustomOperatingData
                .Schedule(CreateOn.NewThread)
                .Subscribe(customOperatingData =>
                        { _drehzahlUMin.Value = $"{customOperatingData.drehzahl_u_min:0} rpm"; },
                    ex => Logger.LogError(ex, "Can't get custom operating data!"))
                .DependsOn(this, "CustomOperatingData");

            Twin.DataFromPs
                .Schedule(CreateOn.NewThread)
                .Subscribe(dataFromPs => { _fActF.Value = $"{dataFromPs.f_act_f:0.0} Hz"; },
                    ex => Logger.LogError(ex, "Can't get data from ps!"))
                .DependsOn(this, "DataFromPs");
        }

        public override Task StartAsync(INavigationParameters parametes)
        {
            // The dropdowns are created first because SubscribeParameterSoftwareChanged and the
            // send interval read ParameterSoftware and ParameterSollwert.
            SetParameterSoftwareAndParameterSollwert();
            SetRangeLimitsAndUpdateCurrentValue();
            SetDisconnectWatcher();
            StartSendValueIntervall();
            SetIsManualRunning();
            SubscribeParameterSoftwareChanged();

            SubscribeActData();

            // Seeds the popup from the shared setpoint so a value kept from an earlier visit shows
            // again.
            CurrentValue.ActValue = _actValue;
            CurrentValue.Parameter.ValueAct = _actValue;
            CurrentValue.Parameter.ValueDef = _actValue;
            // Every later slider change is pushed to the popup rounded to one decimal.
            this.OnPropertyChanges(x => x.ActValue)
                .Select(_ => (float)Math.Round(_actValue, 1))
                .Subscribe(roundedValue => CurrentValue.ActValue = roundedValue)
                .DependsOn(this, "actVal");

            return Task.FromResult(0);
        }

        private void SetIsManualRunning()
        {
            Twin.IsMotorStarted
                .Subscribe(isRunning => IsManualRunning = isRunning)
                .DependsOn(this, "SetIsManualRunning");
        }

        private void SetDisconnectWatcher()
        {
            // Reacts only when IsConnected turns false and is still false one second later, so a
            // short drop does not clear the setpoint.
            Twin.Device
                .OnPropertyChanges((x => x.IsConnected))
                .WhereIsFalse()
                .Delay(TimeSpan.FromSeconds(1))
                .Select(_ => Twin.Device.IsConnected)
                .WhereIsFalse()
                .Subscribe(_ =>
                {
                    _actValue = 0;
                    CurrentValue.ActValue = 0;
                    CurrentValue.Parameter.ValueAct = 0;
                    CurrentValue.Parameter.ValueDef = 0;
                })
                .DependsOn(this, "SetDisconnectWatcher");
        }

        private void StartSendValueIntervall()
        {
            // Mapped to true so it can merge with the one-second timer as a single trigger stream.
            var initWhenValueChange = this.OnPropertyChanges(x => x.ActValue)
                .Throttle(ThrottleActValueChange)
                .Select(_ => true);

            // The setpoint is sent once a second, and also 200 ms after the slider stops changing.
            // It is sent only while the setpoint switch is on and the setpoint source is MMI/PC.
            // A send that fails is logged and counts as false, so the next one still goes out.
            _intervalService
                .Interval(TimeSpan.FromSeconds(1))
                .Select(_ => true)
                .Merge(initWhenValueChange)
                .Where(_ => SwitchSollwert)
                .Where(_ => ParameterSollwertIsMmiPc())
                .Select(_ => CalculateSollwert())
                .SelectMany(sollWert => Twin.SetSollwert(sollWert).LogError().Catch(Observable.Return(false)))
                .Subscribe(success => { },
                    e => Logger.LogError(e, "Can't send intervalled sollwert!"))
                .DependsOn(this, "StartSendValueIntervall");
        }


        /// <summary>
        /// Percentage of the upper limit: setpoint 25 with LimitHi 50 gives 50. With LimitHi at 0,
        /// float division yields infinity or NaN instead of throwing.
        /// </summary>
        private float CalculateSollwert()
        {
            return _actValue / CurrentValue.LimitHi * 100f;
        }

        private bool ParameterSollwertIsMmiPc()
        {
            return ParameterSollwert?.SelectedItem != null &&
                   ParameterSollwert.SelectedItem.Index == SollwertQuelleMmiPcItem;
        }

        /// <summary>
        /// Start and stop need both the MMI/PC software source and the approval switch on.
        /// </summary>
        private bool StartAndStopButtonsEnabled()
        {
            return ParameterSoftware?.SelectedItem != null &&
                   ParameterSoftware.SelectedItem.Index == SoftwareQuelleMmiPcItem && SwitchApproval;
        }

        /// <summary>
        /// A new software source can enable or disable start and stop, and manual mode is sent to
        /// the twin again.
        /// </summary>
        private void SubscribeParameterSoftwareChanged()
        {
            ParameterSoftware
                .OnPropertyChanges((vm => vm.SelectedItem))
                .Subscribe(_ =>
                {
                    RaiseCanExecuteChanged();
                    SetManualMode();
                })
                .DependsOn(this, "SubscribeParameterSoftwareChanged");
        }

        private void RaiseCanExecuteChanged()
        {
            RaisePropertyChanged(nameof(StartCommand));
            RaisePropertyChanged(nameof(StopCommand));
            RaisePropertyChanged(nameof(FocusStartCommand));
            RaisePropertyChanged(nameof(FocusStopCommand));
        }

        /// <summary>
        /// Recomputes limits whenever the parameter set or the active parameter set changes, using
        /// the latest value of each.
        /// </summary>
        private void SetRangeLimitsAndUpdateCurrentValue()
        {
            Twin.Parameter
                .CombineLatest(
                    Twin.ActiveParaSet,
                    (parameters, actParaSet) => (parameters, actParaSet))
                .Subscribe(tuple =>
                        UpdateLimits(tuple.parameters, tuple.actParaSet),
                    e => Logger.LogError(e, "Can't set range limit and update current value!"))
                .DependsOn(this, "SetRangeLimitsAndUpdateCurrentValue");
        }

        /// <summary>
        /// The larger speed value gives a symmetric range, rounded toward zero to one decimal. With
        /// 50.27, max*-10 = -502.7 ceils to -502, so _min is -50.2, and floor(502.7)/10 makes _max
        /// 50.2. The stored setpoint is then clamped into the new range.
        /// </summary>
        private void UpdateLimits(IDictionary<int, Parameter> paramsDic, Paraset paraset)
        {
            var lowSpeedValue = GetValue(paraset, paramsDic[LowSpeedParameterIdx]);
            var highSpeedValue = GetValue(paraset, paramsDic[HighSpeedParameterIdx]);
            var max = Math.Max(lowSpeedValue, highSpeedValue);
            _min = (float)(Math.Ceiling(max * -10) / 10);
            _max = (float)(Math.Floor(max * 10) / 10);
            CurrentValue.LimitHi = _max;
            CurrentValue.LimitLo = _min;
            CurrentValue.Parameter.LimitHi = _max;
            CurrentValue.Parameter.LimitLo = _min;

            if (_actValue < _min)
                _actValue = _min;
            if (_actValue > _max)
                _actValue = _max;
            RaisePropertyChanged(nameof(ActValue));
            RaisePropertyChanged(nameof(CurrentValue));
        }

        /// <summary>
        /// Reads the live value or the default value, whichever parameter set is active.
        /// </summary>
        private static double GetValue(Paraset paraset, Parameter parameter) =>
            paraset == Paraset.ActValue ? parameter.ValueAct : parameter.ValueDef;

        /// <summary>
        /// Callback for the popup editor: stores the value rounded to one decimal straight into
        /// _actValue, bypassing the ActValue setter, then raises a change so the slider reads it
        /// back through Map. It always reports success.
        /// </summary>
        private Task<bool> ParameterSetFunction(float value, Paraset actParaset)
        {
            var roundedValue = (float)Math.Round(value, 1);
            _actValue = roundedValue;
            CurrentValue.ActValue = roundedValue;
            RaisePropertyChanged(nameof(ActValue));
            return Task.FromResult(true);
        }

        private void SetParameterSoftwareAndParameterSollwert()
        {
            Twin.Parameter
                .Select(paramDictionary => (softWareParam: paramDictionary[SoftwareParameterIdx],
                    sollwertParam: paramDictionary[SollwertParameterIdx]))
                .Take(1)
                .Subscribe(dropDownParams =>
                {
                    var (softWareParam, sollwertParam) = dropDownParams;
                    ParameterSoftware = _parameterFactory.CreateDropdownViewModel(softWareParam);
                    ParameterSollwert = _parameterFactory.CreateDropdownViewModel(sollwertParam);
                    RaiseCanExecuteChanged();
                });
        }

        /// <summary>
        /// Turning approval off clears it at once and sends a reset control word. Turning it on
        /// waits for the warning service, and approval is set only if that returns true. The
        /// property is raised after the await, so a declined confirmation puts the switch back off
        /// in the view.
        /// </summary>
        private async void CheckSwitchApprovalValue(bool value)
        {
            if (!value)
            {
                _switchApproval = false;
                try
                {
                    await Twin.SetControlWord(BusControlWord.Reset);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "Can't send reset!");
                }
            }
            else
            {
                _switchApproval = await _controlWarningService.CheckWarning();
            }

            SetManualMode();
            RaisePropertyChanged(nameof(SwitchApproval));
            RaisePropertyChanged(nameof(FocusStartCommand));
            RaisePropertyChanged(nameof(FocusStopCommand));
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Turning the setpoint switch off first sends a setpoint of 0; turning it on needs the
        /// same warning confirmation as approval.
        /// </summary>
        private async void CheckSwitchSollwert(bool value)
        {
            if (!value)
            {
                _switchSollwert = false;
                try
                {
                    await Twin.SetSollwert(0f).Schedule(CreateOn.NewThread);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "'Can't set sollwert to 0!");
                }
            }
            else
            {
                _switchSollwert = await _controlWarningService.CheckWarning();
            }

            SetManualMode();
            RaisePropertyChanged(nameof(SwitchSollwert));
        }

        /// <summary>
        /// The twin is in manual mode while either switch is on and leaves it only when both are
        /// off.
        /// </summary>
        private void SetManualMode()
        {
            var isManualMode = _switchSollwert || _switchApproval;
            Twin.SetInManualMode(isManualMode);
        }

        /// <summary>
        /// Clears the shared switch states without raising property changes or calling
        /// SetInManualMode.
        /// </summary>
        public static void Reset()
        {
            _switchSollwert = false;
            _switchApproval = false;
        }
    }
}
