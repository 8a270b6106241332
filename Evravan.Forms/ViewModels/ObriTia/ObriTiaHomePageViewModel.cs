/*
 * Builds and drives a device home screen: seven title/value rows shown in Parameters, plus
 * commands for start/stop, error confirmation, saving or mailing a data file and moving on to
 * device discovery. StartAsync creates the rows first and then opens several reactive
 * subscriptions on Twin and helper services. Each subscription rewrites one or two row Values
 * whenever its source emits. Several of them combine a data stream with the latest parameter
 * dictionary and active parameter set, so one value can be read as actual or default. Start and
 * stop use a write, wait, acknowledge, wait handshake on SpsInput1 and SpsOutput1.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation;

namespace Evravan.Forms.ViewModels.ObriTia
{
    public class ObriTiaHomePageViewModel : BaseHamburgerViewModel
    {
        /// <summary>
        /// Command codes written to SpsInput1: start or stop opens a handshake, and the zero code
        /// acknowledges it once the device has raised the matching output bit.
        /// </summary>
        private const uint StartCommandCode = 1;
        private const uint StopCommandCode = 2;
        private const uint ConfirmHandshakeCommandCode = 0;
        /// <summary>
        /// Multiplier used by SetInputPower when converting a kW reading into HP.
        /// </summary>
        private const float KWtoHPfactor = 1.35962f;
        private readonly IProcessValueCalculatorService _processValueCalculator;
        private readonly IErrorService _errorService;
        private readonly IPopupService _popupService;
        private readonly IInveorFileService _inveorFileService;
        private readonly IOSService _osService;
        private readonly IConstants _constants;
        private readonly IIntervalService _intervalService;
        /// <summary>
        /// Row items kept as fields so the subscription callbacks can update their Value strings
        /// after StartAsync has added them to Parameters.
        /// </summary>
        private NameValueItemModel<string> process_value_1;
        private NameValueItemModel<string> process_value_2;
        private NameValueItemModel<string> drehzahl_u_min;
        private NameValueItemModel<string> p_zk;
        private NameValueItemModel<string> timeActive;
        private NameValueItemModel<string> timeTillService;
        private NameValueItemModel<string> startStop;

        protected override HmiParameterIndex HmiParameterIndexForPage =>
            HmiParameterIndex.Unknown;

        /// <summary>
        /// Awaits the start handshake until its first result, then completes; any failure is only
        /// logged, so the command never surfaces an error to the caller.
        /// </summary>
        public DelegateCommand SendStartCommand =>
            new DelegateCommand(async () =>
            {
                try
                {
                    await SendStart().Take(1);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "Can't send start command!");
                }
            });

        public DelegateCommand SendStopCommand =>
            new DelegateCommand(async () =>
            {
                try
                {
                    await SendStop().Take(1);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "Can't send stop command!");
                }
            });

        public DelegateCommand ConfirmErrorsCommand =>
            new DelegateCommand(async () =>
            {
                try
                {
                    await Twin.ConfirmErrors();
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "Can't send conform error command!");
                }
            });

        private bool _canResolveErrors;
        /// <summary>
        /// Set by SubscribeGetCurrentAndLatchErrors.
        /// </summary>
        public bool CanResolveErrors
        {
            get => _canResolveErrors;
            private set => SetProperty(ref _canResolveErrors, value);
        }

        public ObservableCollection<NameValueItemModel<string>> Parameters { get; } =
            new ObservableCollection<NameValueItemModel<string>>();

        public ObriTiaHomePageViewModel(
            ILogger logger,
            ILanguageService languageService,
            ICustomNavigationService navigationService,
            IDriveControlTwin twin,
            IToastService toastService,
            IExpertModeStatefulService expertModeStatefulService,
            IMachineStateService machineStateService,
            IProcessValueCalculatorService processValueCalculator,
            IErrorService errorService,
            INavigationBuilderService navigationBuilderService,
            IPopupService popupService,
            IInveorFileService inveorFileService,
            IConstants constants,
            IOSService osService,
            IIntervalService intervalService) : base(
            logger,
            languageService,
            navigationService,
            twin,
            toastService,
            expertModeStatefulService,
            machineStateService,
            navigationBuilderService)
        {
            _processValueCalculator = processValueCalculator;
            _errorService = errorService;
            _popupService = popupService;
            _inveorFileService = inveorFileService;
            _constants = constants;
            _osService = osService;
            _intervalService = intervalService;
        }

        public override Task StartAsync(INavigationParameters parametes)
        {
            // Every row must exist before the Subscribe calls further down, because their
            // callbacks write straight into these fields.
            process_value_1 =
                new NameValueItemModel<string>
                {
                    Title = LanguageService.GetProtocol("infoanalog_5h"),
                    Value = ""
                };

            process_value_2 =
                new NameValueItemModel<string>
                {
                    Title = LanguageService.GetProtocol("infoanalog_6h"),
                    Value = ""
                };

            drehzahl_u_min =
                new NameValueItemModel<string>
                {
                    Title = LanguageService.GetProtocol("actvalue_9Eh"),
                    Value = ""
                };

            p_zk =
                new NameValueItemModel<string>
                {
                    Title = LanguageService.GetProtocol("actvalue_61h"),
                    Value = ""
                };

            timeActive =
                new NameValueItemModel<string>
                {
                    Title = LanguageService.GetProtocol("opdata_2h"),
                    Value = ""
                };

            timeTillService =
                new NameValueItemModel<string>
                {
                    Title = LanguageService.GetProtocol("ObriTia_OpData_NextService"),
                    Value = ""
                };

            startStop = new NameValueItemModel<string>
            {
                Title = LanguageService.GetProtocol("parameter_150"), Value = ""
            };

            // The order of these Add calls is the order the rows appear in Parameters.
            Parameters.Add(process_value_1);
            Parameters.Add(drehzahl_u_min);
            Parameters.Add(p_zk);
            Parameters.Add(process_value_2);

            Parameters.Add(timeActive);
            Parameters.Add(timeTillService);
            Parameters.Add(startStop);

            SubscribeActData();
            SubscribeOperatingData();
            SubscribeGetCurrentAndLatchErrors();
            SubscribeParameter150();

            // All setup is synchronous, so an already completed task is returned.
            return Task.FromResult(0);
        }

        /// <summary>
        /// CanResolveErrors is true only when the error list is non-empty and none of its entries
        /// has IsAct set. Example: one latched error and no active one gives true, one active error
        /// gives false, and an empty list gives false.
        /// </summary>
        private void SubscribeGetCurrentAndLatchErrors()
        {
            Twin.GetCurrentAndLatchErrors
                .Select(x => _errorService.CreateActErrors(x.currentErrors, x.latchErrors).ToList())
                .Select(x => !x.Any(y => y.IsAct) && x.Count > 0)
                .Subscribe(x => CanResolveErrors = x,
                    e => Logger.LogError(e, "Can't get errors!"))
                .DependsOn(this, nameof(SubscribeGetCurrentAndLatchErrors));
        }

        private void SubscribeActData()
        {
            // drehzahl_u_min is formatted with no decimals, so 1499.6 shows as "1500 rpm".
            Twin.CustomOperatingData
                .Subscribe(data => drehzahl_u_min.Value = $"{data.drehzahl_u_min:0} rpm",
                    ex => Logger.LogError(ex, "Can't get custom operating data"))
                .DependsOn(this,
                    nameof(Twin.CustomOperatingData));

            SubscribeProcessValue1();
            SubscribeProcessValue2();

            // The callback runs only after DataFromPs, Parameter and ActiveParaSet have each
            // emitted at least once. After that, a new value on any of the three recomputes the
            // input power with the latest of the others.
            Twin.DataFromPs
                .CombineLatest(Twin.Parameter, (actData, parameters) => (actData, parameters))
                .CombineLatest(Twin.ActiveParaSet, (tuple, paraset) => (tuple.actData, tuple.parameters, paraset))
                .Schedule(CreateOn.NewThread)
                .Subscribe(tuple =>
                    {
                        var (dataFromPs, parameters, paraset) = tuple;

                        SetInputPower(dataFromPs, parameters, paraset);
                    },
                    ex => Logger.LogError(ex, "Can't get data from ps!"))
                .DependsOn(this, nameof(Twin.DataFromPs));
        }

        private void SubscribeProcessValue1()
        {
            _processValueCalculator
                .GetProcessValue1
                .Subscribe(value =>
                    {
                        process_value_1.Value = value;
                    },
                    ex => Logger.LogError(ex, "Can't get process value 1!"))
                .DependsOn(this, nameof(SubscribeProcessValue1));
        }

        private void SubscribeProcessValue2()
        {
            _processValueCalculator
                .GetProcessValue2
                .Subscribe(value =>
                    {
                        process_value_2.Value = value;
                    },
                    ex => Logger.LogError(ex, "Can't get process value 2!"))
                .DependsOn(this, nameof(SubscribeProcessValue2));
        }

        /// <summary>
        /// Parameter 151 picks the unit: a value of 0 shows kW, and any other value shows HP.
        /// Example: p_zk 5500 gives "5.50 kW", or 5500 × 1.35962 / 1000 = 7.478 → "7.48 HP". The
        /// dictionary must contain key 151.
        /// </summary>
        private void SetInputPower(DataFromPs dataFromPs, IDictionary<int, Parameter> parameters,
            Paraset paraset)
        {
            if ((int)GetValue(parameters[151], paraset) == 0)
                p_zk.Value = $"{dataFromPs.p_zk / 1000f:0.00} kW";
            else
                p_zk.Value = $"{dataFromPs.p_zk * KWtoHPfactor / 1000f:0.00} HP";
        }

        /// <summary>
        /// Like the power stream, this waits until operating data, parameters and active parameter
        /// set have all emitted. It then refreshes both the hours-active row and the
        /// hours-till-service row from the same snapshot.
        /// </summary>
        private void SubscribeOperatingData()
        {
            Twin.OperatingData
                .CombineLatest(Twin.Parameter, (opData, parameters) => (opData, parameters))
                .CombineLatest(Twin.ActiveParaSet, (tuple, paraset) => (tuple.opData, tuple.parameters, paraset))
                .Schedule(CreateOn.NewThread)
                .Subscribe(tuple =>
                    {
                        var (operatingData, parameters, paraset) = tuple;

                        SetTimeActive(operatingData);
                        SetHoursTillService(operatingData, parameters, paraset);
                    }
                    , ex => Logger.LogError(ex, "Error while getting operating data!"))
                .DependsOn(this, nameof(SubscribeOperatingData));
        }

        /// <summary>
        /// Polls parameter 150 every 500 ms through the interval service. Each fetched parameter is
        /// paired with the latest active parameter set and shown with no decimals, so 1.0 shows as
        /// "1".
        /// </summary>
        private void SubscribeParameter150()
        {
            _intervalService.Interval(TimeSpan.FromMilliseconds(500))
                .SelectMany(_ =>
                    Twin.GetParameter(150))
                .CombineLatest(Twin.ActiveParaSet, (parameter, paraset) => (parameter, paraset))
                .Subscribe(tuple =>
                {
                    var (parameter, paraset) = tuple;
                    startStop.Value = $"{GetValue(parameter, paraset):0}";
                }, e => Logger.LogError(e, "Can't get paramter!")).DependsOn(this, nameof(SubscribeParameter150));
        }

        /// <summary>
        /// Subtracts the whole hours of betriebs_zeit from the value of parameter 152. Example: 500
        /// − floor(7,300,000 s / 3600 = 2027.8 h) = 500 − 2027 = −1527 → "-1527 h", so a negative
        /// result means the count has run past that value. Key 152 must be present.
        /// </summary>
        private void SetHoursTillService(
            OperatingData operatingData,
            IDictionary<int, Parameter> parameters,
            Paraset paraset)
        {
            var maintenance_cycle = GetValue(parameters[152], paraset);

            var tillService =
                maintenance_cycle -
                GetTotalHoursFromSeconds(operatingData.betriebs_zeit);

            timeTillService.Value = $"{tillService} h";
        }

        private void SetTimeActive(OperatingData operatingData)
        {
            timeActive.Value =
                $"{GetTotalHoursFromSeconds(operatingData.betriebs_zeit)} h";
        }

        /// <summary>
        /// Whole hours are rounded down. Example: 7199 s is 1.9997 h and gives 1, and 7200 s gives
        /// 2.
        /// </summary>
        private static int GetTotalHoursFromSeconds(float seconds) => (int) Math.Floor(TimeSpan.FromSeconds(seconds).TotalHours);

        /// <summary>
        /// Uses the actual value only when the active parameter set is ActValue; every other
        /// parameter set falls back to ValueDef.
        /// </summary>
        private static float GetValue(Parameter parameter, Paraset paraset) =>
            paraset == Paraset.ActValue
                ? parameter.ValueAct
                : parameter.ValueDef;

        /// <summary>
        /// Handshake: write StartCommandCode, then wait until an SpsOutput1 sample has bit 2 set.
        /// Next, write the acknowledge code and wait until a later sample has bit 2 clear. The
        /// result is a single true.
        /// </summary>
        private IObservable<bool> SendStart()
        {
            var bitSet = Twin.SpsOutput1.Where(data => data.IsBit2Set()).Take(1);

            // Starts watching for the cleared bit only after the set bit was seen, so samples
            // taken before the acknowledge cannot end the wait early.
            var bitCleared = bitSet
                .SelectMany(_ => Twin.SpsOutput1.Where(data => !data.IsBit2Set()).Take(1));

            // CombineLatest emits only when both sides have produced a value. Here that means the
            // write has finished and the bit condition has been seen, whichever happens last.
            return Observable.FromAsync(() => Twin.SetSpsInput1(StartCommandCode))
                .CombineLatest(bitSet, (_, __) => Unit.Default)
                .SelectMany(_ => Twin.SetSpsInput1(ConfirmHandshakeCommandCode))
                .CombineLatest(bitCleared, (_, __) => Unit.Default)
                .Select(_ => true).LogError();
        }

        /// <summary>
        /// Same handshake as SendStart, but it uses StopCommandCode and watches bit 3 of SpsOutput1
        /// instead of bit 2.
        /// </summary>
        private IObservable<bool> SendStop()
        {
            var bitSet = Twin.SpsOutput1.Where(data => data.IsBit3Set()).Take(1);

            var bitCleared = bitSet
                .SelectMany(_ => Twin.SpsOutput1.Where(data => !data.IsBit3Set()).Take(1));

            return Observable.FromAsync(() => Twin.SetSpsInput1(StopCommandCode))
                .CombineLatest(bitSet, (_, __) => Unit.Default)
                .SelectMany(_ => Twin.SetSpsInput1(ConfirmHandshakeCommandCode))
                .CombineLatest(bitCleared, (_, __) => Unit.Default)
                .Select(_ => true).LogError();
        }

        public DelegateCommand SaveToFileCommand => new DelegateCommand(async () => { await SaveToFile(); });

        /// <summary>
        /// Suggests a file name from the serial number, which may be null through the
        /// null-conditional chain. The user can edit the name or cancel, and cancelling returns
        /// before any stream is built. Otherwise the data stream is written to FileDirPath as the
        /// input name plus a dot and FileEnding. Any exception along the way is logged and shown as
        /// an error toast.
        /// </summary>
        private async Task SaveToFile()
        {
            try
            {
                var twinData = Twin.GetTwinData();
                
                Logger.LogInformation("Got twindata...");
                
                var fileName = _inveorFileService.Filename(twinData?.EOLdata?.serial_nummer_string);

                var popupResult = await _popupService.ShowFileNameInput(fileName, _constants.FileEnding);
                Logger.LogInformation($"Input result: Canceled:{popupResult.Canceled} Name: {popupResult.Result}");

                // Cancelling skips the toasts as well, so the user gets no success or error
                // message.
                if (popupResult.Canceled) return;

                // CreateStream is observable, so Take(1) lets the await finish on its first
                // stream.
                var stream = await _inveorFileService
                    .CreateStream(twinData)
                    .Take(1);

                Logger.LogInformation("Xml created...");
                
                var path = System.IO.Path.Combine(_constants.FileDirPath, $"{popupResult.Result}.{_constants.FileEnding}");

                await _osService.SaveFile(path, stream);
                
                Logger.LogInformation("File saved!");
                
                ToastService.CreateSuccess(
                    LanguageService.GetUI("Success_Title_File_Save"),
                    "").Show();
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Can't save file!");

                ToastService.CreateError(
                    LanguageService.GetUI("Error_Title_Common"),
                    LanguageService.GetUI("Error_File_Save_Common")).Show();
            }
        }

        public DelegateCommand SendWithEMailCommand =>
            new DelegateCommand(async () => await GetDataAndSendWithEmail());

        /// <summary>
        /// Follows the same name prompt and stream creation as SaveToFile, but mails the stream to
        /// MailRecipient as an attachment. The user's name plus a dot and FileEnding is passed as
        /// the second argument.
        /// </summary>
        private async Task GetDataAndSendWithEmail()
        {
            try
            {
                var twinData = Twin.GetTwinData();

                Logger.LogInformation("Got twindata...");

                var fileName = _inveorFileService.Filename(twinData?.EOLdata?.serial_nummer_string);

                var popupResult =
                    await _popupService.ShowFileNameInput(fileName, _constants.FileEnding);

                Logger.LogInformation(
                    $"Input result: Canceled:{popupResult.Canceled} Name: {popupResult.Result}");

                if (popupResult.Canceled) return;

                var stream = await _inveorFileService
                    .CreateStream(twinData)
                    .Take(1);

                Logger.LogInformation("Xml created...");

                fileName = $"{popupResult.Result}.{_constants.FileEnding}";

                var sent = await _osService.SendMail(
                    _constants.MailRecipient,
                    fileName,
                    body: "",
                    attachment: stream);

                // A false result from SendMail is turned into an exception. It then reaches the
                // same catch as the other failures and shows the e-mail error toast.
                if (!sent) throw new Exception("Can't send e-mail");

                Logger.LogInformation("E-Mail sent!");

                ToastService.CreateSuccess(
                    LanguageService.GetUI("Success_Title_Email"),
                    "").Show();
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Can't send e-mail!");
                ToastService.CreateError(
                    LanguageService.GetUI("Error_Title_Common"),
                    LanguageService.GetUI("Error_Email_Common")).Show();
            }
        }

        public DelegateCommand SendFileToDeviceCommand => new DelegateCommand(async () => await SendFileToDevice());

        /// <summary>
        /// Opens DiscoverBluetoothPage with the ConnectAndSendParametersKey flag set to true in the
        /// navigation parameters.
        /// </summary>
        private Task SendFileToDevice()
        {
            return NavigationService.NavigateAsync("DiscoverBluetoothPage",
                new NavigationParameters {{DiscoverBluetoothPageViewModel.ConnectAndSendParametersKey, true}});
        }
    }
}
