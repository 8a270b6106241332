/*
 * Keeps local copies of one drive's state in Rx subjects and exposes them as observables. Most
 * values are polled every 500 ms by pipelines built in CreateIntervall, which call a DriveControl
 * read and share one subscription among all observers. Each poller is also given its own subject,
 * and ReadData and the setters write into those subjects. ReadAllData does one sequential read of
 * every value and 512 parameters, and reports progress as it goes. Setters send values to the
 * device, and GetTwinData copies the latest subject values into a single TwinData.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Threading.Tasks;
using static Evravan.Forms.Utils.ReactiveUtils;
using static System.TimeSpan;
using Evravan.Forms.Exceptions;
using Evravan.Forms.Models;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;

namespace Evravan.Forms.Services
{
    public class DriveControlTwin : AbstractDriveControlTwin, IDriveControlTwin
    {
        private readonly ILogger _logger;
        private readonly IIntervalService _intervalService;
        /// <summary>
        /// Reference time for CalculateZeitAmNetz, which adds the seconds elapsed since this moment
        /// to the device counter. ReadData sets it before its read, while the OperatingData
        /// property sets it after the data arrives.
        /// </summary>
        private DateTime _operatingDataWasSet;
        /// <summary>
        /// Starts as null, so CreateZeitAmNetz (which filters nulls) stays silent until operating
        /// data has been read once.
        /// </summary>
        private readonly BehaviorSubject<OperatingData> _operatingDataSubject = new BehaviorSubject<OperatingData>(null);
        /// <summary>
        /// Null until the first parameter read. Every later OnNext passes the same _parameter
        /// dictionary instance, so subscribers that keep it also see later writes made to it.
        /// </summary>
        private readonly BehaviorSubject<IDictionary<int, Parameter>> _parameterDicSubject = new BehaviorSubject<IDictionary<int, Parameter>>(null);
        /// <summary>
        /// Reports ActValue until ReadData reads the active parameter set from the device.
        /// </summary>
        private readonly BehaviorSubject<Paraset> _parasetSubject = new BehaviorSubject<Paraset>(Paraset.ActValue);
        /// <summary>
        /// Pair of (current errors, latched errors). It starts as two empty lists, and
        /// ResetCurrentErrorSubjectOnNoError sets it back to two new empty lists.
        /// </summary>
        private readonly BehaviorSubject<(List<CurrentError>, List<CurrentError>)> _currentErrorSubject = new BehaviorSubject<(List<CurrentError>, List<CurrentError>)>((new List<CurrentError>(), new List<CurrentError>()));
        private readonly BehaviorSubject<List<ErrorInfo>> _historyErrorSubject = new BehaviorSubject<List<ErrorInfo>>(new List<ErrorInfo>());
        /// <summary>
        /// Initial machine state until the first poll or ReadData replaces it.
        /// </summary>
        private readonly BehaviorSubject<MachineState> _machineStateSubject = new BehaviorSubject<MachineState>(MachineState.betrieb);
        private readonly BehaviorSubject<CustomOperatingData> _customOperatingDataSubject = new BehaviorSubject<CustomOperatingData>(new CustomOperatingData());
        private readonly BehaviorSubject<LOCDataIn> _locDataInSubject = new BehaviorSubject<LOCDataIn>(new LOCDataIn());
        private readonly BehaviorSubject<Outputs> _outputsSubject = new BehaviorSubject<Outputs>(new Outputs());
        /// <summary>
        /// A plain Subject, not a BehaviorSubject: observers get only the values emitted after they
        /// subscribe. To see a whole run up to 1.0, they must subscribe before ReadAllData starts.
        /// </summary>
        private readonly Subject<double> _readDataProgressSubject = new Subject<double>();
        private readonly Subject<double> _sendDataProgressSubject = new Subject<double>();
        private readonly BehaviorSubject<DataFromPs> _dataFromPsSubject = new BehaviorSubject<DataFromPs>(new DataFromPs());
        private readonly BehaviorSubject<bool> _isMotorStartedSubject = new BehaviorSubject<bool>(false);
        private readonly BehaviorSubject<bool> _isInManualModeSubject = new BehaviorSubject<bool>(false);
        private readonly BehaviorSubject<InfoAnalogInOut> _infoAnalaogInOutSubject = new BehaviorSubject<InfoAnalogInOut>(new InfoAnalogInOut());
        /// <summary>
        /// One flag per polled stream, each passed to IgnoreWhileSelectMany together with that
        /// stream's device call. _getErrorsIntervallBlocker is the exception: every pipeline built
        /// by GetCurrentAndLatchErrors reuses it.
        /// </summary>
        private readonly StrongBox<bool> _machineStateIntervallBlocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _getErrorsIntervallBlocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _historyErrorBlocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _customOperatingDataBlocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _dataFromPsBlocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _locDataInBlocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _outputsBlocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _infoAnalaogInOutBlocker = new StrongBox<bool>();

        #region SPS members

        /// <summary>
        /// SPS input slots: slot 1 carries a uint and slots 2 to 4 carry floats. Each starts at 0
        /// and is refreshed by its poller and by ReadData.
        /// </summary>
        private readonly BehaviorSubject<uint> _spsInput1 = new BehaviorSubject<uint>(0);
        private readonly BehaviorSubject<float> _spsInput2 = new BehaviorSubject<float>(0);
        private readonly BehaviorSubject<float> _spsInput3 = new BehaviorSubject<float>(0);
        private readonly BehaviorSubject<float> _spsInput4 = new BehaviorSubject<float>(0);
        
        private readonly StrongBox<bool> _spsInput1Blocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _spsInput2Blocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _spsInput3Blocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _spsInput4Blocker = new StrongBox<bool>();
        
        /// <summary>
        /// SPS output slots, laid out like the inputs: a uint in slot 1, floats in slots 2 to 4,
        /// each starting at 0.
        /// </summary>
        private readonly BehaviorSubject<uint> _spsOutput1 = new BehaviorSubject<uint>(0);
        private readonly BehaviorSubject<float> _spsOutput2 = new BehaviorSubject<float>(0);
        private readonly BehaviorSubject<float> _spsOutput3 = new BehaviorSubject<float>(0);
        private readonly BehaviorSubject<float> _spsOutput4 = new BehaviorSubject<float>(0);
        
        private readonly StrongBox<bool> _spsOutput1Blocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _spsOutput2Blocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _spsOutput3Blocker = new StrongBox<bool>();
        private readonly StrongBox<bool> _spsOutput4Blocker = new StrongBox<bool>();

        public DataSource DataSource => DataSource.Device;

        /// <summary>
        /// The getter returns null when DriveControl is null, but the setter dereferences
        /// DriveControl directly, so DriveControl must be set before assigning a device.
        /// </summary>
        public IBluetoothDevice Device
        {
            get => DriveControl?.Device;
            set => DriveControl.Device = value;
        }
        #endregion


        /// <summary>
        /// Index-to-parameter store written by ReadData, SetParameter, GetParameter and
        /// LoadParameter. LoadParameter writes to it from a pipeline scheduled on the task pool.
        /// </summary>
        private readonly IDictionary<int, Parameter> _parameter = new ConcurrentDictionary<int, Parameter>();
        /// <summary>
        /// ReadData adds seven HMI parameters to this list on each call. The list is handed out by
        /// reference through HmiParameter and GetTwinData, and nothing here clears it, so a second
        /// ReadData appends seven more.
        /// </summary>
        private readonly List<Parameter> _hmiParmater = new List<Parameter>();

        /// <summary>
        /// 540, the number of progress ticks in ReadData: 26 single reads, Login, 512
        /// parameter reads and Logout. The last tick therefore reports 540/540 = 1.0. Change this
        /// if steps are added or removed.
        /// </summary>
        const double totalSteps = 26 + 1 + 512 + 1;

        /// <summary>
        /// Builds every shared pipeline once; the Publish().RefCount() pipelines connect on their
        /// first subscription. MachineStateObservable must be assigned before ErrorInfo. ErrorInfo
        /// reads GetCurrentAndLatchErrors, which calls Where on MachineStateObservable, and that
        /// call would throw on null.
        /// </summary>
        public DriveControlTwin(ILogger logger, IDriveControlService driveControl, IIntervalService intervalService, IConstants constants) : base(driveControl, constants)
        {
            _logger = logger;
            _intervalService = intervalService;
            
            ZeitAmNetz = CreateZeitAmNetz();
            MachineStateObservable = GetMachineState();
            // Parameter is the dictionary subject plus logging, not a poller. It changes only when
            // ReadData, SetParameter, GetParameter or LoadParameter calls OnNext.
            Parameter = _parameterDicSubject.Do(_ => _logger.LogInformation("Parameter fired"));
            // Whenever GetCurrentAndLatchErrors emits a pair holding at least one current or
            // latched error, the 20 history slots are read again and merged with
            // _historyErrorSubject. From either side, an empty list triggers
            // LoadErrorsAndSetHistSubject and a non-empty list passes straight through. ErrorInfo
            // keeps the MachineStateObservable instance that existed at construction, even if that
            // property is rebuilt later.
            ErrorInfo = MergeButUpdateOnSubject(_historyErrorSubject, IgnoreWhileSelectMany(GetCurrentAndLatchErrors.Where(x => x.Item1.Any() || x.Item2.Any()), _ => GetErrorInfos(), _historyErrorBlocker))
                .SelectMany(async errorInfos => errorInfos.Any() ? errorInfos : await LoadErrorsAndSetHistSubject())
                .WhereNotNull()
                .Do(_ => _logger.LogInformation("ErrorInfo fired"));
            CustomOperatingData = GetCustomOperatingData();
            InfoAnalogInOut = GetInforAnalogInOut();
            LOCDataIn = GetLOCDataIn();
            Outputs = GetOutputs();
            DataFromPs = GetDataFromPs();
            CreateSPSInputSubscriptions();
            CreateSPSOutputSubscriptions();
        }

        private void CreateSPSInputSubscriptions()
        {
            SpsInput1 = GetSpsInput1();
            SpsInput2 = GetSpsInput2();
            SpsInput3 = GetSpsInput3();
            SpsInput4 = GetSpsInput4();
        }

        private IObservable<uint> GetSpsInput1()
        {
            // The pattern used by every poller here: poll every 500 ms through CreateIntervall and
            // log each value. On error, log and replace the public property with a newly built
            // pipeline. Observers of the failed instance are not moved over; only code that reads
            // the property afterwards gets the new stream.
            return CreateIntervall(_spsInput1, FromMilliseconds(500), DriveControl.GetSpsInput1, _spsInput1Blocker)
                .Do(state => _logger.LogInformation("SpsInput1 fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(SpsInput1)} had error {e}");
                    SpsInput1 = GetSpsInput1();
                });
        }

        private IObservable<float> GetSpsInput2()
        {
            return CreateIntervall(_spsInput2, FromMilliseconds(500), DriveControl.GetSpsInput2, _spsInput2Blocker)
                .Do(state => _logger.LogInformation("SpsInput2 fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(SpsInput2)} had error {e}");
                    SpsInput2 = GetSpsInput2();
                });
        }

        private IObservable<float> GetSpsInput3()
        {
            return CreateIntervall(_spsInput3, FromMilliseconds(500), DriveControl.GetSpsInput3, _spsInput3Blocker)
                .Do(state => _logger.LogInformation("SpsInput3 fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(SpsInput3)} had error {e}");
                    SpsInput3 = GetSpsInput3();
                });
        }

        private IObservable<float> GetSpsInput4()
        {
            return CreateIntervall(_spsInput4, FromMilliseconds(500), DriveControl.GetSpsInput4, _spsInput4Blocker)
                .Do(state => _logger.LogInformation("SpsInput4 fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(SpsInput4)} had error {e}");
                    SpsInput4 = GetSpsInput4();
                });
        }

        private void CreateSPSOutputSubscriptions()
        {
            SpsOutput1 = GetSpsOutput1();
            SpsOutput2 = GetSpsOutput2();
            SpsOutput3 = GetSpsOutput3();
            SpsOutput4 = GetSpsOutput4();
        }

        private IObservable<uint> GetSpsOutput1()
        {
            // The output pollers mirror the input ones: same 500 ms interval, same rebuild on
            // error, one blocker per slot.
            return CreateIntervall(_spsOutput1, FromMilliseconds(500), DriveControl.GetSpsOutput1, _spsOutput1Blocker)
                .Do(state => _logger.LogInformation("SpsOutput1 fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(SpsOutput1)} had error {e}");
                    SpsOutput1 = GetSpsOutput1();
                });
        }

        private IObservable<float> GetSpsOutput2()
        {
            return CreateIntervall(_spsOutput2, FromMilliseconds(500), DriveControl.GetSpsOutput2, _spsOutput2Blocker)
                .Do(state => _logger.LogInformation("SpsOutput2 fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(SpsOutput2)} had error {e}");
                    SpsOutput2 = GetSpsOutput2();
                });
        }

        private IObservable<float> GetSpsOutput3()
        {
            return CreateIntervall(_spsOutput3, FromMilliseconds(500), DriveControl.GetSpsOutput3, _spsOutput3Blocker)
                .Do(state => _logger.LogInformation("SpsOutput3 fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(SpsOutput3)} had error {e}");
                    SpsOutput3 = GetSpsOutput3();
                });
        }

        private IObservable<float> GetSpsOutput4()
        {
            return CreateIntervall(_spsOutput4, FromMilliseconds(500), DriveControl.GetSpsOutput4, _spsOutput4Blocker)
                .Do(state => _logger.LogInformation("SpsOutput4 fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(SpsOutput4)} had error {e}");
                    SpsOutput4 = GetSpsOutput4();
                });
        }

        /// <summary>
        /// Reads the history for ErrorInfo and returns the list only when it is empty. A non-empty
        /// list goes into _historyErrorSubject and null is returned, which WhereNotNull drops, so
        /// non-empty history reaches ErrorInfo through the subject instead.
        /// </summary>
        private async Task<List<ErrorInfo>> LoadErrorsAndSetHistSubject()
        {
            var errors = await GetErrorInfos();
            // Example: if slots 0 and 3 hold errors, the subject receives a two-item list and the
            // caller gets null. If no slot holds an error, the caller gets the empty list back.
            if (!errors.Any()) return errors;
            _historyErrorSubject.OnNext(errors);
            return null;
        }
        private IObservable<MachineState> GetMachineState()
        {
            // Machine-state poller. Its values decide when GetCurrentAndLatchErrors reads errors,
            // what ErrorCountObservable reports, and when _currentErrorSubject is reset.
            return CreateIntervall(_machineStateSubject, FromMilliseconds(500), DriveControl.GetMachineState, _machineStateIntervallBlocker)
                .Do(state => _logger.LogInformation($"{nameof(MachineStateObservable)} is: {state}"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(MachineState)} had error {e}");
                    MachineStateObservable = GetMachineState();
                });
        }

        private async Task<List<ErrorInfo>> GetErrorInfos()
        {
            var errorList = new List<ErrorInfo>();
            // Reads history slots 0 to 19 one after another, awaiting each before the next. A null
            // entry or one with fehlercode 0 counts as empty and is skipped, so the result holds 0
            // to 20 entries in slot order.
            for (var i = 0; i < 20; i++)
            {
                var errorInfo = await DriveControl.GetErrorInfo(i);
                if (errorInfo != null && errorInfo.fehlercode != 0)
                    errorList.Add(errorInfo);
            }

            return errorList;
        }

        /// <summary>
        /// Publish().RefCount() gives all observers one shared subscription to the interval.
        /// Because CombineLatest also emits when either input emits, new operating data produces a
        /// value right away once a tick has occurred.
        /// </summary>
        private IObservable<long> CreateZeitAmNetz()
        {
            // Ticks once per second, but only after the first non-null operating data; each tick
            // uses the latest operating data, whose read time CalculateZeitAmNetz counts from.
            return _intervalService
                .Interval(FromSeconds(1))
                .CombineLatest(_operatingDataSubject.WhereNotNull(), (_, oData) => oData)
                .Select(CalculateZeitAmNetz)
                .Publish()
                .RefCount();
        }

        private IObservable<DataFromPs> GetDataFromPs()
        {
            // Unlike the other pollers, null results are filtered out after CreateIntervall. They
            // still pass through the shared stream but never reach observers of DataFromPs.
            return CreateIntervall(_dataFromPsSubject, FromMilliseconds(500), DriveControl.GetProcessDataPower, _dataFromPsBlocker)
                .Where(data => data != null)
                .Do(_ => _logger.LogInformation("DataFromPs fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(DataFromPs)} had error {e}");
                    DataFromPs = GetDataFromPs();
                });
        }

        private IObservable<CustomOperatingData> GetCustomOperatingData()
        {
            return CreateIntervall(_customOperatingDataSubject, FromMilliseconds(500), DriveControl.GetCustomOperatingData, _customOperatingDataBlocker)
                .Do(_ => _logger.LogInformation("CustomOperatingData fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(CustomOperatingData)} had error {e}");
                    CustomOperatingData = GetCustomOperatingData();
                });
        }

        private IObservable<InfoAnalogInOut> GetInforAnalogInOut()
        {
            return CreateIntervall(_infoAnalaogInOutSubject, FromMilliseconds(500), DriveControl.GetInfoAnalogInOut, _infoAnalaogInOutBlocker)
                .Do(_ => _logger.LogInformation("InfoAnalogInOut fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(InfoAnalogInOut)} had error {e}");
                    InfoAnalogInOut = GetInforAnalogInOut();
                });
        }

        private IObservable<LOCDataIn> GetLOCDataIn()
        {
            return CreateIntervall(_locDataInSubject, FromMilliseconds(500), DriveControl.GetProcessDataApplication, _locDataInBlocker)
                .Do(_ => _logger.LogInformation("LOCDataIn fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(LOCDataIn)} had error {e}");
                    LOCDataIn = GetLOCDataIn();
                });
        }

        private IObservable<Outputs> GetOutputs()
        {
            return CreateIntervall(_outputsSubject, FromMilliseconds(500), DriveControl.GetOutputs, _outputsBlocker)
                .Do(_ => _logger.LogInformation("Outputs fired"))
                .DoError(e =>
                {
                    _logger.LogError(e, $"{nameof(Outputs)} had error {e}");
                    Outputs = GetOutputs();
                });
        }

        /// <summary>
        /// Shared polling builder. Interval ticks go through IgnoreWhileSelectMany with the
        /// stream's blocker, whose selector calls asyncFunc. The results are scheduled on the task
        /// pool, combined with the subject by MergeButUpdateOnSubject, and scheduled again.
        /// Publish().RefCount() then shares one underlying subscription, created by the first
        /// subscriber and disposed when the last one unsubscribes.
        /// </summary>
        private IObservable<T> CreateIntervall<T>(SubjectBase<T> subject, TimeSpan interval, Func<Task<T>> asyncFunc, StrongBox<bool> blocker) =>
            Schedule(MergeButUpdateOnSubject(subject, Schedule(IgnoreWhileSelectMany(_intervalService.Interval(interval), _ => asyncFunc(), blocker), CreateOn.TaskPool)), CreateOn.TaskPool)
                .Publish()
                .RefCount();

        #region protected Twin

        public ApplType ApplType { get; private set; }
        public EOLdata EOLdata { get; private set; }
        public VersionSW VersionSW { get; private set; }
        public IObservable<Paraset> ActiveParaSet => _parasetSubject;
        public IObservable<long> ZeitAmNetz { get; }

        /// <summary>
        /// Cold: FromAsync runs ReadData again for each subscription, so subscribing twice performs
        /// two full reads. If the branding check fails, the observable errors with
        /// UnknownDeviceException.
        /// </summary>
        public IObservable<Unit> ReadAllData()
        {
            return Observable.FromAsync(ReadData);
        }

        /// <summary>
        /// Expression-bodied, so each read of this property builds a new pipeline and each
        /// subscription makes its own device call. Each value resets the ZeitAmNetz base time
        /// before it is pushed on.
        /// </summary>
        public IObservable<OperatingData> OperatingData => Schedule(Observable.FromAsync(() => DriveControl.GetDeviceInfosOperatingData()), CreateOn.TaskPool) //asynchron on TaskPool
            .Do(_ => _operatingDataWasSet = DateTime.Now)
            .Do(data => _operatingDataSubject.OnNext(data)) //insert the data into the operatingDataSubject for all other subscribers
            .Do(_ => _logger.LogInformation("OperatingData fired"));

        public IObservable<DataFromPs> DataFromPs { get; private set; }
        public IObservable<IDictionary<int, Parameter>> Parameter { get; }
        public IObservable<IList<ErrorInfo>> ErrorInfo { get; }
        public IObservable<MachineState> MachineStateObservable { get; private set; }
        public IObservable<InfoAnalogInOut> InfoAnalogInOut { get; private set; }
        public IObservable<LOCDataIn> LOCDataIn { get; private set; }
        public IObservable<Outputs> Outputs { get; private set; }
        public IObservable<CustomOperatingData> CustomOperatingData { get; private set; }

        /// <summary>
        /// Writes one value of one parameter to the device, once per subscription. The pipeline is
        /// not wrapped in Schedule, unlike SetSollwert and SetControlWord.
        /// </summary>
        public IObservable<bool> SetParameter(Parameter parameter, Paraset actParaset, float value)
        {
            // Only newParameter is changed below. ValueAct is set when actParaset is ActValue, and
            // ValueDef is set for any other set.
            Parameter newParameter = new Parameter(parameter.ToBytes(), 0);
            if (actParaset == Paraset.ActValue)
                newParameter.ValueAct = value;
            else
                newParameter.ValueDef = value;

            return Observable
                .FromAsync(() => DriveControl.SetParameter(newParameter))
                .Do(success =>
                {
                    // On failure, the stored entry and _parameterDicSubject stay as they were. On
                    // success, the entry at parameter.Index becomes newParameter, not the caller's
                    // object.
                    if (!success) return;
                    _parameter[parameter.Index] = newParameter;
                    _parameterDicSubject.OnNext(_parameter); //parameter must be updated
                })
                .Do(_ => _logger.LogInformation("SetParameter fired"));
        }

        /// <summary>
        /// Reads one parameter, stores it under index and republishes the whole dictionary. It
        /// differs from LoadParameter only in having no task-pool Schedule and no logging.
        /// </summary>
        public IObservable<Parameter> GetParameter(int index)
        {
            return Observable
                .FromAsync(() => DriveControl.GetParameter(index))
                .Do(p =>
                {
                    _parameter[index] = p;
                    _parameterDicSubject.OnNext(_parameter); //parameter must be updated  
                });
        }

        /// <summary>
        /// The log line is written when this method is called, not when the write happens. The
        /// write itself runs on the task pool, once per subscription.
        /// </summary>
        public IObservable<bool> SetSollwert(float value)
        {
            _logger.LogInformation("DriveControlTwin: SetSollwert fired :" + value);
            return Schedule(Observable.FromAsync(() => DriveControl.SetBusSollwert(value)), CreateOn.TaskPool);
        }

        public IObservable<bool> SetControlWord(BusControlWord word)
        {
            _logger.LogInformation("DriveControlTwin: SetControlWord fired");
            // A successful Start sets IsMotorStarted to true, a successful write of any other word
            // sets it to false, and a failed write leaves it as it was. Example: Start succeeds,
            // giving true; a later write of another word fails, so it stays true.
            return Schedule(Observable
                    .FromAsync(() => DriveControl.SetBusControlWord(word)), CreateOn.TaskPool)
                    .DoIf(success => word == BusControlWord.Start & success, success => _isMotorStartedSubject.OnNext(true))
                    .DoIf(success => word != BusControlWord.Start & success, success => _isMotorStartedSubject.OnNext(false));
        }

        /// <summary>
        /// Pass-through that does not touch _currentErrorSubject. ResetCurrentErrorSubjectOnNoError
        /// clears that subject once the machine state leaves fehlerstopp.
        /// </summary>
        public Task<bool> ConfirmErrors()
        {
            return DriveControl.ConfirmErrors();
        }

        /// <summary>
        /// Logs in first and sends StartSelfcom only after a successful login. Returns false if
        /// login fails, otherwise the result of StartSelfcom; no Logout follows.
        /// </summary>
        public async Task<bool> StartSelfCom()
        {
            var loginSuccess = await DriveControl.Login();
            if (loginSuccess)
                loginSuccess = await DriveControl.StartSelfcom();
            return loginSuccess;
        }

        /// <summary>
        /// Task-pool variant of GetParameter with logging: stores the result under index and
        /// republishes the dictionary.
        /// </summary>
        public IObservable<Parameter> LoadParameter(int index)
        {
            return Schedule(Observable.FromAsync(() => DriveControl.GetParameter(index)), CreateOn.TaskPool)
                .Do(parameter =>
                {
                    _parameter[index] = parameter;
                    _parameterDicSubject.OnNext(_parameter); //parameter must be updated
                })
                .Do(_ => _logger.LogInformation("LoadParameter fired"));
        }

        /// <summary>
        /// Number of latched errors while the machine is in fehlerstopp, otherwise 0. Examples:
        /// fehlerstopp with three latched errors gives 3; betrieb with the same errors gives 0; a
        /// null latch list gives 0. Each read of this property builds a new pipeline over the
        /// current MachineStateObservable.
        /// </summary>
        public IObservable<int> ErrorCountObservable =>
            MachineStateObservable.CombineLatest(
                GetCurrentAndLatchErrors,
                (state, tuple) => (state, tuple.Item2?.Any() == true ? tuple.Item2.Count : 0))
            .Select(data => data.Item1 == MachineState.fehlerstopp ? data.Item2 : 0);

        /// <summary>
        /// The device is asked for errors only on machine-state values equal to fehlerstopp,
        /// through the shared _getErrorsIntervallBlocker. Repeated equal results are dropped by
        /// DistinctUntilChanged, using the error type's own equality. Each read of this property
        /// builds a separate pipeline with its own Publish().RefCount(); all of them share
        /// _currentErrorSubject. The final Do comes after RefCount, so it logs once per observer.
        /// </summary>
        public IObservable<(List<CurrentError>, List<CurrentError>)> GetCurrentAndLatchErrors =>
            Schedule(MergeButUpdateOnSubject(_currentErrorSubject,
                    IgnoreWhileSelectMany(MachineStateObservable.Where(state => state == MachineState.fehlerstopp), _ => DriveControl.GetErrors(), _getErrorsIntervallBlocker)
                .DistinctUntilChanged()
                .Select(errors =>
                {
                    // The current list holds Appl entries first, then LE entries; the latch list
                    // is built the same way from the latch fields. Example: two Appl errors and
                    // one LE error give a current list of three, in that order.
                    var currentErrorsList = new List<CurrentError>();
                    currentErrorsList.AddRange(ErrorList.GetErrors(ErrorType.Appl, errors.Appl));
                    currentErrorsList.AddRange(ErrorList.GetErrors(ErrorType.LE, errors.LE));
                    var latchErrorsList = new List<CurrentError>();
                    latchErrorsList.AddRange(ErrorList.GetErrors(ErrorType.Appl, errors.Appl_Latch));
                    latchErrorsList.AddRange(ErrorList.GetErrors(ErrorType.LE, errors.LE_Latch));

                    return (currentErrorsList, latchErrorsList);
                })), CreateOn.TaskPool)
                .Merge(ResetCurrentErrorSubjectOnNoError())
                .Publish()
                .RefCount()
                .Do(_ => _logger.LogInformation("GetCurrentAndLatchErrors fired"));

        #endregion

        /// <summary>
        /// Emits no values, because IgnoreElements drops what Select produces. Its effect is the Do
        /// step, which resets _currentErrorSubject to two empty lists.
        /// </summary>
        private IObservable<(List<CurrentError>, List<CurrentError>)> ResetCurrentErrorSubjectOnNoError()
        {
            // The reset happens when the state is anything but fehlerstopp and the subject still
            // holds a current or latched error. The check on the subject's value means later polls
            // in the same state leave it alone.
            return MachineStateObservable.Where(state => state != MachineState.fehlerstopp)
                .Where(_ => _currentErrorSubject.Value.Item1.Any() || _currentErrorSubject.Value.Item2.Any())
                .Do(_ => _currentErrorSubject.OnNext((new List<CurrentError>(), new List<CurrentError>())))
                .Select(_ => (new List<CurrentError>(), new List<CurrentError>()))
                .IgnoreElements();
        }

        private async Task ReadData()
        {
            // Counts progress ticks. The branding check below runs before any read or tick and
            // throws UnknownDeviceException on failure.
            var actStepDone = 0d;

            // check connected devive
            if (!await IsBrandingOk()) throw new UnknownDeviceException();

            // read all device data
            HmiParameter.Add(await DriveControl.GetHmiParameter((int)HmiParameterIndex.IstWerte));
            // Progress equals ticks done divided by totalSteps, so this first tick reports 1/540,
            // about 0.00185.
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            HmiParameter.Add(await DriveControl.GetHmiParameter((int)HmiParameterIndex.Parametergruppen));
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            HmiParameter.Add(await DriveControl.GetHmiParameter((int)HmiParameterIndex.Fehlerspeicher));
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            HmiParameter.Add(await DriveControl.GetHmiParameter((int)HmiParameterIndex.AutoMotorident));
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            HmiParameter.Add(await DriveControl.GetHmiParameter((int)HmiParameterIndex.Steuern));
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            HmiParameter.Add(await DriveControl.GetHmiParameter((int)HmiParameterIndex.Device));
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            HmiParameter.Add(await DriveControl.GetHmiParameter((int)HmiParameterIndex.Expertenmodus));
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetMachineState...");
            await ReadSafeNext(_machineStateSubject, DriveControl.GetMachineState);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetApplType...");
            // ApplType is read without a progress tick, which keeps the count of single reads at
            // 26.
            ApplType = await DriveControl.GetApplType();
            
            _logger.LogDebug("GetProcessDataApplication...");
            await ReadSafeNext(_locDataInSubject, DriveControl.GetProcessDataApplication);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetProcessDataPower...");
            await ReadSafeNext(_dataFromPsSubject, DriveControl.GetProcessDataPower);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetDeviceInfosOperatingData...");
            // The timestamp is taken before the read, so the read's own duration is counted into
            // ZeitAmNetz.
            _operatingDataWasSet = DateTime.Now;
            await ReadSafeNext(_operatingDataSubject, DriveControl.GetDeviceInfosOperatingData);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetDeviceInfosEOL...");
            EOLdata = await DriveControl.GetDeviceInfosEOL();
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetDeviceInfosSW...");
            VersionSW = await DriveControl.GetDeviceInfosSW();
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetActiveParaSet...");
            // Only this read updates ActiveParaSet. Like the other direct reads, an exception here
            // is not caught and ends ReadData.
            _parasetSubject.OnNext(await DriveControl.GetActiveParaSet());
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetOutputs...");
            await ReadSafeNext(_outputsSubject, DriveControl.GetOutputs);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetInfoAnalogInOut...");
            await ReadSafeNext(_infoAnalaogInOutSubject, DriveControl.GetInfoAnalogInOut);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetCustomOperatingData...");
            await ReadSafeNext(_customOperatingDataSubject, DriveControl.GetCustomOperatingData);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetErrorInfos");
            // Replaces the error history with a fresh read of all 20 slots.
            _historyErrorSubject.OnNext(await GetErrorInfos());
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);

            #region SPS Data
            _logger.LogDebug("GetSpsInput1...");
            // The eight SPS reads go through ReadSafeNext, each followed by one tick.
            await ReadSafeNext(_spsInput1, DriveControl.GetSpsInput1);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetSpsInput2...");
            await ReadSafeNext(_spsInput2, DriveControl.GetSpsInput2);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetSpsInput3...");
            await ReadSafeNext(_spsInput3, DriveControl.GetSpsInput3);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetSpsInput4...");
            await ReadSafeNext(_spsInput4, DriveControl.GetSpsInput4);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetSpsOutput1...");
            await ReadSafeNext(_spsOutput1, DriveControl.GetSpsOutput1);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetSpsOutput2...");
            await ReadSafeNext(_spsOutput2, DriveControl.GetSpsOutput2);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetSpsOutput3...");
            await ReadSafeNext(_spsOutput3, DriveControl.GetSpsOutput3);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            
            _logger.LogDebug("GetSpsOutput4...");
            await ReadSafeNext(_spsOutput4, DriveControl.GetSpsOutput4);
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            #endregion

            // read all parameters
            await DriveControl.Login();
            // Login counts as one tick whatever it returns.
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            // Parameter indexes 0 to 511, one tick each. A null read is logged and leaves any
            // entry stored earlier for that index in place. Example: after 100 parameter reads,
            // progress is (27 + 100) / 540, about 0.235.
            for (var i = 0; i < 512; i++)
            {
                _logger.LogDebug($"{nameof(DriveControl.GetParameter)}({i})...");
                var param = await DriveControl.GetParameter(i);
                if (param != null)
                    _parameter[i] = param;
                else
                    _logger.LogDebug($"Can't read parameter {i}!");
                _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
            }
            // Subscribers get the dictionary once, after all 512 reads, not once per parameter.
            _parameterDicSubject.OnNext(_parameter); //parameter-subject must be updated
            await DriveControl.Logout();
            _readDataProgressSubject.OnNext(++actStepDone/totalSteps);
        }

        /// <summary>
        /// Only SpfErrorException is caught; any other exception aborts ReadData. A caught error is
        /// logged and the subject keeps its last value, so its polls go on.
        /// </summary>
        private async Task ReadSafeNext<T>(IObserver<T> subj, Func<Task<T>> asyncFunc)
        {
            try
            {
                subj.OnNext(await asyncFunc());
            }
            catch (SpfErrorException e)
            {
                _logger.LogError(e, "Error while reading safley");
            }
        }
        

        /// <summary>
        /// The Parameter field is copied into a new list, but HmiParameter is the live _hmiParmater
        /// list, so a later ReadData also changes that snapshot's HMI list. A value that cannot be
        /// read becomes its default: null for classes, 0 for enums, and null for the SPS fields. If
        /// the error subject cannot be read, CurrentErrors and LatchErrors are both null.
        /// </summary>
        public TwinData GetTwinData()
        {
            return new TwinData
            {
                ActiveParaSet = TryGetValue(_parasetSubject),
                ApplType = ApplType,
                DataFromPs = TryGetValue(_dataFromPsSubject),
                EOLdata = EOLdata,
                ErrorInfo = TryGetValue(_historyErrorSubject),
                LOCDataIn = TryGetValue(_locDataInSubject),
                MachineState = TryGetValue(_machineStateSubject),
                OperatingData = TryGetValue(_operatingDataSubject),
                Parameter = TryGetValue(_parameterDicSubject)?.Values.ToList(),
                HmiParameter = _hmiParmater,
                VersionSW = VersionSW,
                CurrentErrors = TryGetValue(_currentErrorSubject).Item1,
                LatchErrors = TryGetValue(_currentErrorSubject).Item2,
                Outputs = TryGetValue(_outputsSubject),
                InfoAnalogInOut = TryGetValue(_infoAnalaogInOutSubject),
                CustomOperatingData = TryGetValue(_customOperatingDataSubject),
                SpsInput1 = TryGetNullableValue(_spsInput1),
                SpsInput2 = TryGetNullableValue(_spsInput2),
                SpsInput3 = TryGetNullableValue(_spsInput3),
                SpsInput4 = TryGetNullableValue(_spsInput4),
                SpsOutput1 = TryGetNullableValue(_spsOutput1),
                SpsOutput2 = TryGetNullableValue(_spsOutput2),
                SpsOutput3 = TryGetNullableValue(_spsOutput3),
                SpsOutput4 = TryGetNullableValue(_spsOutput4)
            };
        }

        /// <summary>
        /// BehaviorSubject.Value throws once the subject is disposed or has failed, and this catch
        /// returns default(T) instead. For value types that default looks the same as a real zero.
        /// </summary>
        private static T TryGetValue<T>(BehaviorSubject<T> behaviorSubject)
        {
            try
            {
                return behaviorSubject.Value;
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Nullable variant for struct values, so a failed read gives null and can be told apart
        /// from a real 0.
        /// </summary>
        private static T? TryGetNullableValue<T>(BehaviorSubject<T> behaviorSubject) where T : struct
        {
            try
            {
                return behaviorSubject.Value;
            }
            catch (Exception)
            {
                return default;
            }
        }
        
        #region Sending Progress

        /// <summary>
        /// Within one ReadData the values rise from 1/540 to 1.0. The subject is never completed,
        /// so the same stream carries every later run.
        /// </summary>
        public IObservable<double> ReadDataProgress => _readDataProgressSubject;

        public IObservable<double> SendDataProgress => _sendDataProgressSubject;
        #endregion

        #region PostViewModel
        public IObservable<uint> SpsInput1 { get; private set; }
        public IObservable<float> SpsInput2 { get; private set; }
        public IObservable<float> SpsInput3 { get; private set; }
        public IObservable<float> SpsInput4 { get; private set; }

        /// <summary>
        /// Writes SPS input slot 1 on the device only. _spsInput1 is not changed here; it changes
        /// when the next poll or ReadData reads the device.
        /// </summary>
        public Task<bool> SetSpsInput1(uint data)
        {
            return DriveControl.SetSpsInput1(data);
        }

        public IObservable<uint> SpsOutput1 { get; private set; }
        public IObservable<float> SpsOutput2 { get; private set; }
        public IObservable<float> SpsOutput3 { get; private set; }
        public IObservable<float> SpsOutput4 { get; private set; }
        /// <summary>
        /// Starts at false and follows successful SetControlWord calls; it is not read back from
        /// the device.
        /// </summary>
        public IObservable<bool> IsMotorStarted => _isMotorStartedSubject;
        public IObservable<bool> IsInManualMode => _isInManualModeSubject;

        /// <summary>
        /// Local flag only; no device call is made.
        /// </summary>
        public void SetInManualMode(bool value)
        {
            _isInManualModeSubject.OnNext(value);
        }
        public IList<Parameter> HmiParameter => _hmiParmater;
        #endregion

        /// <summary>
        /// Adds the whole seconds since _operatingDataWasSet to netz_betriebs_zeit. Convert.ToInt64
        /// rounds to the nearest integer, ties to even. Example: a counter of 1000 set 42.6 s ago
        /// gives 1000 + 43 = 1043, and at 42.5 s it gives 1042.
        /// </summary>
        private long CalculateZeitAmNetz(OperatingData oData)
        {
            var elapsed = DateTime.Now - _operatingDataWasSet;
            return oData.netz_betriebs_zeit + Convert.ToInt64(elapsed.TotalSeconds);
        }

    }
}
