/*
 * Serves drive data from memory instead of a live drive, publishing each value as an observable.
 * ReadAllData marks the source as Demo, names the device from the UI language, reads the bundled
 * dump file and then runs SetData. In Demo mode, frequency and motor current follow a sine wave.
 * SetTwinData runs the same SetData on twin data passed in and marks the source as File. Until one
 * of the two has run, the observable properties are null and the parameter dictionary is empty.
 * Setters change the in-memory data and re-emit it through shared subjects. SendDataToDevice
 * writes the writable parameters through the base DriveControl.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Reactive;
using System.Threading.Tasks;
using Evravan.Forms.Exceptions;
using Evravan.Forms.Models;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;

namespace Evravan.Forms.Services.FakeServices
{
    public class FakeDriveControlTwin : AbstractDriveControlTwin, IDriveControlTwin, IDisposable
    {
        private readonly ILogger _logger;
        private readonly ILanguageService _languageService;
        private readonly IOSService _osService;
        private readonly IInveorFileService _inveorFileService;

        private TwinData _twin;
        private IDisposable _languageChangedSubscription;

        /// <summary>
        /// Holds null until SetData publishes a dictionary keyed by parameter index, so
        /// SetParameter, GetParameter, SetSollwert and LoadParameter all need a load first.
        /// </summary>
        private readonly BehaviorSubject<IDictionary<int, Parameter>> _parameterSubject =
            new BehaviorSubject<IDictionary<int, Parameter>>(null);

        private readonly BehaviorSubject<bool> _isMotorStartedSubject = new BehaviorSubject<bool>(false);
        private readonly BehaviorSubject<bool> _isInManualModeSubject = new BehaviorSubject<bool>(false);

        private readonly BehaviorSubject<CustomOperatingData> _customOperatingDataSubject =
            new BehaviorSubject<CustomOperatingData>(new CustomOperatingData());

        /// <summary>
        /// The demo wave uses these constants. At tick i the frequency is 0 + sin(i/25)·50, so i=0
        /// gives 0 and i≈39 gives about 50. The current is 1.7 + |sin|·3.0, which keeps it between
        /// 1.7 and 4.7. One full cycle is about 157 ticks of 100 ms, or roughly 15.7 s.
        /// </summary>
        private const float MinFreqDemo = 0;
        private const float MaxFreqDemo = 50;
        private const float MinIMotorDemo = 1.7f;
        private const float MaxIMotorDemo = 4.7f;
        private const double SinDevider = 25;
        private const string DemoDumpFilePath = @"Demo/dump.INVEOR";
        private static readonly TimeSpan DemoTickInterval = TimeSpan.FromMilliseconds(100);

        public IBluetoothDevice Device { get; set; } = new FakeBtDevice
        {
        };

        private readonly Subject<double> _readDataProgress = new Subject<double>();
        private readonly Subject<double> _sendDataProgress = new Subject<double>();

        public FakeDriveControlTwin(ILogger logger, IDriveControlService driveControl, ILanguageService languageService,
            IOSService osService, IInveorFileService inveorFileService, IConstants constants) : base(driveControl, constants)
        {
            _logger = logger;
            _languageService = languageService;
            _osService = osService;
            _inveorFileService = inveorFileService;

            // Renames the device on a language change only while in Demo mode. Dispose removes
            // this subscription.
            _languageChangedSubscription = _languageService.LanguageChanged
                .Where(lang => DataSource == DataSource.Demo)
                .Subscribe(lang =>
                {
                    SetFakeBtDevice(_languageService.GetUI("DemoMode_BtName"));
                });
        }

        public ApplType ApplType { get; private set; }
        public EOLdata EOLdata { get; private set; }
        public VersionSW VersionSW { get; private set; }
        public IObservable<long> ZeitAmNetz { get; private set; }

        public IObservable<Unit> ReadAllData() => Observable.FromAsync(LoadFakeData)
                .Select(_ => Unit.Default);

        private async Task LoadFakeData()
        {
            // Captured before the dump is read, so ZeitAmNetz counts from the start of loading.
            var startTime = DateTime.Now;

            DataSource = DataSource.Demo;
            SetFakeBtDevice(_languageService.GetUI("DemoMode_BtName"));

            // The file stream is disposed as soon as the read has been awaited.
            using (var file = _osService.OpenAppFile(DemoDumpFilePath))
            {
                _twin = await _inveorFileService.ReadStream(file)
                    .Schedule(CreateOn.NewThread);
            }

            SetData();
            // Each subscriber gets its own one-second timer. Each tick emits the elapsed whole
            // seconds, so 90.6 s gives 90.
            ZeitAmNetz = Observable.Interval(TimeSpan.FromSeconds(1))
                .Select(_ => (long)(DateTime.Now - startTime).TotalSeconds);
        }

        private void SetData()
        {
            ApplType = _twin.ApplType;
            EOLdata = _twin.EOLdata;
            VersionSW = _twin.VersionSW;
            OperatingData = CreateObservable(_twin.OperatingData);

            if (this.DataSource == DataSource.Demo)
            {
                // The tick index i restarts at 0 for each subscriber, so every subscriber sees the
                // wave from its start.
                DataFromPs = Observable.Interval(DemoTickInterval)
                    .Select(_ => _twin.DataFromPs)
                    .Select((dataFromPs, i) =>
                    {
                        //set sinus for f_act_f
                        var sin = Math.Sin(i / SinDevider);
                        dataFromPs.f_act_f = MinFreqDemo + (float)(sin * (MaxFreqDemo - MinFreqDemo));
                        dataFromPs.i_motor = MinIMotorDemo + (float)Math.Abs(sin * (MaxIMotorDemo - MinIMotorDemo));
                        return dataFromPs;
                    });
            }
            else
            {
                // A File source emits the stored sample once, with no wave.
                DataFromPs = CreateObservable(_twin.DataFromPs);
            }

            // Pushes into the existing subject, so subscribers from an earlier load also receive
            // the new value.
            _customOperatingDataSubject.OnNext(_twin.CustomOperatingData);
            CustomOperatingData = _customOperatingDataSubject;
            InfoAnalogInOut = CreateObservable(_twin.InfoAnalogInOut);
            LOCDataIn = CreateObservable(_twin.LOCDataIn);
            Outputs = CreateObservable(_twin.Outputs);

            // Keys come from Convert.ToInt32 on each Index. Duplicate indices make ToDictionary
            // throw. A null parameter list leaves the previous dictionary in place.
            var newDictionary = _twin.Parameter
                ?.ToDictionary(parameter => Convert.ToInt32(parameter.Index), parameter => parameter);
            if (newDictionary != null)
                _parameterSubject.OnNext(newDictionary);

            Parameter = _parameterSubject;
            // A new subject is created on every load, so subscribers to the old one do not see
            // reloaded values.
            ActiveParaSet = new BehaviorSubject<Paraset>(_twin.ActiveParaSet);
            GetCurrentAndLatchErrors = CreateObservable((_twin.CurrentErrors, _twin.LatchErrors));
            ErrorInfo = CreateObservable(_twin.ErrorInfo);
            MachineStateObservable = new BehaviorSubject<MachineState>(_twin.MachineState);
            HmiParameter = _twin.HmiParameter;
            SpsInput1 = CreateObservable(_twin.SpsInput1);
            SpsInput2 = CreateObservable(_twin.SpsInput2);
            SpsInput3 = CreateObservable(_twin.SpsInput3);
            SpsInput4 = CreateObservable(_twin.SpsInput4);
            SpsOutput1 = CreateObservable(_twin.SpsOutput1);
            SpsOutput2 = CreateObservable(_twin.SpsOutput2);
            SpsOutput3 = CreateObservable(_twin.SpsOutput3);
            SpsOutput4 = CreateObservable(_twin.SpsOutput4);
        }

        /// <summary>
        /// Used for nullable struct fields. A missing value becomes an observable that fails with
        /// SpfErrorException(1). Otherwise a BehaviorSubject replays the value to each subscriber.
        /// </summary>
        private static IObservable<T> CreateObservable<T>(T? val) where T : struct =>
            val == null ? Observable.Throw<T>(new SpfErrorException(1)) : new BehaviorSubject<T>(val.Value);

        private static IObservable<T> CreateObservable<T>(T val) =>
            val == null ? Observable.Throw<T>(new SpfErrorException(1)) : new BehaviorSubject<T>(val);

        public IObservable<OperatingData> OperatingData { get; private set; }

        public IObservable<DataFromPs> DataFromPs { get; private set; }

        public IObservable<IDictionary<int, Parameter>> Parameter { get; private set; }

        public IObservable<Paraset> ActiveParaSet { get; private set; }

        public IObservable<(List<CurrentError> currentErrors, List<CurrentError> latchErrors)> GetCurrentAndLatchErrors
        {
            get; private set;
        }

        public IObservable<IList<ErrorInfo>> ErrorInfo { get; private set; }
        public IObservable<MachineState> MachineStateObservable { get; private set; }
        public IObservable<LOCDataIn> LOCDataIn { get; private set; }
        public IObservable<Models.Outputs> Outputs { get; private set; }
        public IObservable<InfoAnalogInOut> InfoAnalogInOut { get; private set; }
        public IObservable<CustomOperatingData> CustomOperatingData { get; private set; }
        public DataSource DataSource { get; private set; }

        /// <summary>
        /// Writes ValueAct for the ActValue set and ValueDef for any other set, at call time. The
        /// dictionary write and the notification run only when the result is subscribed to, and
        /// they run again on each subscription.
        /// </summary>
        public IObservable<bool> SetParameter(Parameter p, Paraset actParaset, float value)
        {
            if (actParaset == Paraset.ActValue)
                p.ValueAct = value;
            else
                p.ValueDef = value;

            return Observable.Return(true)
                .Do(_ =>
                {
                    _parameterSubject.Value[p.Index] = p;
                    _parameterSubject.OnNext(_parameterSubject.Value);
                });
        }

        /// <summary>
        /// The lookup runs when the method is called, so an unknown index throws
        /// KeyNotFoundException before any observable is returned.
        /// </summary>
        public IObservable<Parameter> GetParameter(int index) => Observable
            .Return(_parameterSubject.Value[index])
            .Do(p => _parameterSubject.OnNext(_parameterSubject.Value));

        public IObservable<bool> SetSollwert(float value)
        {
            // Sets the setpoint as a percentage of parameter 1's actual value after
            // TruncateDoublePlaces(1). For example, a value of 40 with a factor of 50 gives
            // 40·50/100 = 20.
            _customOperatingDataSubject.Value.f_soll = value * (float) ((double)_parameterSubject.Value[1].ValueAct).TruncateDoublePlaces(1) / 100;
            _customOperatingDataSubject.OnNext(_customOperatingDataSubject.Value);
            return Observable.Return(true);
        }

        public IObservable<bool> SetControlWord(BusControlWord word)
        {
            // Any control word other than Start reports the motor as stopped.
            _isMotorStartedSubject.OnNext(word == BusControlWord.Start);
            return Observable.Return(true);
        }

        public Task<bool> ConfirmErrors() => Task.FromResult(true);

        public Task<bool> StartSelfCom() => Task.FromResult(false);

        public IObservable<Parameter> LoadParameter(int index) => Observable.Return(_parameterSubject.Value[index]);

        public TwinData GetTwinData() => _twin;

        public void SetTwinData(TwinData twinData, string name)
        {
            DataSource = DataSource.File;
            SetFakeBtDevice(name);
            _twin = twinData;
            SetData();
            // A File source reports a fixed time taken from netz_betriebs_zeit, or 0 when the twin
            // has no operating data.
            ZeitAmNetz = Observable.Return(Convert.ToInt64(_twin.OperatingData?.netz_betriebs_zeit ?? 0));
        }

        public async Task SendDataToDevice()
        {
            _logger.LogInformation("Sending data...");

            // Stops before writing anything if the branding check fails.
            if (!await IsBrandingOk())
                throw new UnknownDeviceException();

            // Sends only parameters with PwlWr of 2 or less. If nothing has been loaded, it
            // returns without reporting progress.
            var paramsToSend = _parameterSubject.Value?.Values.Where(p => p.PwlWr <= 2).ToList();
            if (paramsToSend == null)
                return;

            double actStepDone = 0;
            double totalSteps = paramsToSend.Count;
            foreach (var parameter in paramsToSend)
            {
                await DriveControl.SetParameter(parameter);
                // Reports the fraction done after each write, so four parameters give 0.25, 0.5,
                // 0.75 and 1. An empty list reports nothing.
                _sendDataProgress.OnNext(++actStepDone / totalSteps);
            }

            _logger.LogInformation("...done!");
        }

        /// <summary>
        /// Replaces Device with a new instance, so code still holding the previous device does not
        /// see the new name.
        /// </summary>
        private void SetFakeBtDevice(string name) => Device = new FakeBtDevice {Name = name};

        public IObservable<double> ReadDataProgress => _readDataProgress;

        public IObservable<double> SendDataProgress => _sendDataProgress;

        public IObservable<bool> IsMotorStarted => _isMotorStartedSubject;
        public IObservable<bool> IsInManualMode => _isInManualModeSubject;

        public IObservable<uint> SpsInput1 { get; private set; }
        public IObservable<float> SpsInput2 { get; private set; }
        public IObservable<float> SpsInput3 { get; private set; }
        public IObservable<float> SpsInput4 { get; private set; }

        public Task<bool> SetSpsInput1(uint data) => Task.FromResult(true);

        public IObservable<uint> SpsOutput1 { get; private set; }
        public IObservable<float> SpsOutput2 { get; private set; }
        public IObservable<float> SpsOutput3 { get; private set; }
        public IObservable<float> SpsOutput4 { get; private set; }

        public IList<Parameter> HmiParameter { get; private set; }

        public void SetInManualMode(bool value) => _isInManualModeSubject.OnNext(value);

        /// <summary>
        /// Disposes the subjects, the current device and the language subscription. Observables
        /// taken from the subjects end with this object.
        /// </summary>
        public void Dispose()
        {
            _parameterSubject?.Dispose();
            _isMotorStartedSubject?.Dispose();
            _isInManualModeSubject?.Dispose();
            _customOperatingDataSubject?.Dispose();
            _readDataProgress?.Dispose();
            _sendDataProgress?.Dispose();
            Device?.Dispose();
            _languageChangedSubscription?.Dispose();
        }
    }
}
