/*
 * Shows live drive frequency and motor current on two speedometers and offers commands to save the
 * device data to a file, mail it, or start sending a file to a device over Bluetooth. StartAsync
 * starts two subscriptions on the twin: one feeds the speedometer needles from the DataFromPs
 * stream, and the other sets the dial ranges from two parameters and the active parameter set. A
 * read error shows a shared error toast whose reconnect command retries the connection and
 * restarts reading on success. The save and mail flows share the same steps of getting the twin
 * data, asking for a file name and building the byte stream.
 */
namespace Evravan.Forms.ViewModels
{
    using System;
    using System.IO;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using Evravan.Forms.Services;
    using Evravan.Forms.Utils;
    using Evravan.Forms.ViewModels.Models;
    using Microsoft.Extensions.Logging;
    using Prism.Commands;
    using Prism.Navigation;
    using Xamarin.Forms;

    public class HomePageViewModel : BaseHamburgerViewModel
    {
        #region Parameters

        /// <summary>
        /// Backing field for IstFrequenzParameter; its range comes from parameter index 1 and its
        /// needle from f_act_f.
        /// </summary>
        SpeedometerModel _istFrequenzParamter;
        public SpeedometerModel IstFrequenzParameter
        {
            get => _istFrequenzParamter;
            set => this.SetProperty(ref _istFrequenzParamter, value);
        }

        /// <summary>
        /// Backing field for MotorstromParameter; its range comes from parameter index 326 and its
        /// needle from i_motor.
        /// </summary>
        SpeedometerModel _motorstromParameter;
        public SpeedometerModel MotorstromParameter
        {
            get => _motorstromParameter;
            set => this.SetProperty(ref _motorstromParameter, value);
        }

        #endregion

        #region Fields

        protected override Evravan.Forms.Models.HmiParameterIndex HmiParameterIndexForPage
            => Evravan.Forms.Models.HmiParameterIndex.Unknown;

        /// <summary>
        /// One error toast is built in the constructor and reused by both the read error path and
        /// the reconnect command, so it is hidden and shown again rather than recreated.
        /// </summary>
        IToast _errorToast;

        readonly IPopupService _popupService;
        readonly IInveorFileService _inveorFileService;
        readonly IOSService _osService;
        readonly IConstants _constants;

        #endregion

        #region Constructor

        public HomePageViewModel(
            ILogger logger,
            ICustomNavigationService navigationService,
            ILanguageService languageService,
            IDriveControlTwin twin,
            IToastService toastService,
            IPopupService popupService,
            IInveorFileService inveorFileService,
            IOSService osService,
            IConstants constants,
            IExpertModeStatefulService expertModeStatefulService,
            IMachineStateService machineStateService,
            INavigationBuilderService navigationBuilderService)
            : base(
                logger,
                languageService,
                navigationService,
                twin,
                toastService,
                expertModeStatefulService,
                machineStateService,
                navigationBuilderService)
        {
            _popupService = popupService;
            _inveorFileService = inveorFileService;
            _osService = osService;
            _constants = constants;

            // The speedometer models must exist before StartAsync, because its subscriptions write
            // Minimum, Maximum and Value straight into them.
            CreateAndAddParameters(languageService);

            CreateErrorToast();
        }

        void CreateAndAddParameters(ILanguageService languageService)
        {
            IstFrequenzParameter = new SpeedometerModel
            {
                Title = languageService.GetUI("HomePage_Cell_Frequency_Title"),
                Unit = "Hz",
            };

            MotorstromParameter = new SpeedometerModel
            {
                Title = languageService.GetUI("HomePage_Cell_MotorCurrent_Title"),
                Unit = "A",
            };
        }

        void CreateErrorToast()
        {
            // The lambda reads _errorToast only when it runs, which is after the field is assigned
            // below. It hides the toast first so it is not left up during the reconnect attempt.
            var reconnectCommand = new DelegateCommand(async () =>
            {
                _errorToast.Hide();

                var success = await Twin.Device.TryReconnect();
                if (success)
                {
                    // A successful reconnect opens a new DataFromPs subscription, because the
                    // earlier one ended with the error that raised the toast.
                    ReadDataFromPs();
                }
                else
                {
                    _errorToast.Show();
                }
            });

            // The same reconnect command fills both command slots of the toast.
            _errorToast = ToastService.CreateError(
                LanguageService.GetUI("Error_Title_Common"),
                LanguageService.GetUI("Error_BT_Common"),
                reconnectCommand, reconnectCommand);
        }

        #endregion

        public override Task StartAsync(INavigationParameters parametes)
        {
            ReadDataFromPs();

            // CombineLatest emits only after both the parameter list and the active set have
            // produced a value, then again whenever either changes. Each emission recomputes the
            // dial ranges, so switching to the ActValue set moves the ranges from ValueDef to
            // ValueAct.
            Twin.Parameter.CombineLatest(
                Twin.ActiveParaSet,
                (parameters, paraset)
                => (
                    GetValueForParaset(parameters[1], paraset),
                    GetValueForParaset(parameters[326], paraset)
                )
            ).Subscribe(pTuple =>
            {
                // The current dial always starts at zero; only its maximum follows the parameter.
                MotorstromParameter.Minimum = 0;
                MotorstromParameter.Maximum = GetMotorstromMaximum(pTuple.Item2);

                // The frequency dial is symmetric around zero; for example, a value of 55 gives
                // the range -60 to 60.
                IstFrequenzParameter.Minimum = GetIstFrequenzMinimum(pTuple.Item1);
                IstFrequenzParameter.Maximum = GetIstFrequenzMaximum(pTuple.Item1);

            }).DependsOn(this, nameof(IstFrequenzParameter));

            // Nothing here is awaited, so a completed task is returned.
            return Task.FromResult(0);
        }

        /// <summary>
        /// The ActValue set reads ValueAct; every other set reads ValueDef.
        /// </summary>
        static float GetValueForParaset(Evravan.Forms.Models.Parameter p, Evravan.Forms.Models.Paraset pSet)
            => pSet == Evravan.Forms.Models.Paraset.ActValue ? p.ValueAct : p.ValueDef;

        void ReadDataFromPs()
        {
            Twin.DataFromPs
                .Schedule(CreateOn.NewThread)
                .Subscribe(
                    SetSpeedometerValues,
                    error =>
                    {
                        // The error callback ends this subscription, so readings stop until the
                        // reconnect command starts a new one.
                        Logger.LogError(error, "Can't read data from ps!");

                        _errorToast.Show();
                    })
                .DependsOn(this, "ReadDataFromPs");
        }

        /// <summary>
        /// Scales the value by 1.5 and rounds up to a whole number; for example, 4.2 gives
        /// ceiling(6.3) = 7.
        /// </summary>
        static double GetMotorstromMaximum(float val)
            => Math.Ceiling(val * 1.5);

        /// <summary>
        /// Mirrors the maximum, so the minimum for 55 is -60.
        /// </summary>
        static double GetIstFrequenzMinimum(float val)
            => GetIstFrequenzMaximum(val) * -1;

        /// <summary>
        /// Rounds to the nearest multiple of 10, with halves rounded away from zero: 55 gives 5.5,
        /// then 6, then 60, while 54 gives 5.4, then 5, then 50.
        /// </summary>
        static double GetIstFrequenzMaximum(float val)
            => Math.Round(val / 10, MidpointRounding.AwayFromZero) * 10;

        /// <summary>
        /// Tuple deconstruction assigns the two needle values from one DataFromPs sample.
        /// </summary>
        void SetSpeedometerValues(Evravan.Forms.Models.DataFromPs dataFromPs)
            => (
                IstFrequenzParameter.Value,
                MotorstromParameter.Value
            ) = (
                dataFromPs.f_act_f,
                dataFromPs.i_motor
            );

        #region Commands

        public DelegateCommand SaveToFileCommand
            => new DelegateCommand(async ()
                =>
                {
                    await SaveToFile();
                });

        async Task SaveToFile()
        {
            try
            {
                // The twin data may be null; the null-conditional chain below then passes a null
                // serial number to Filename.
                var twinData = Twin.GetTwinData();
                Logger.LogInformation("Got twindata...");

                var serialNo = twinData?.EOLdata?.serial_nummer_string;

                var filename = _inveorFileService.Filename(serialNo);

                var resultPopup = await _popupService.ShowFileNameInput(filename, _constants.FileEnding);

                Logger.LogInformation($"Input result: Canceled:{resultPopup.Canceled} Name: {resultPopup.Result}");

                // Cancelling the name prompt returns quietly, with no success or error toast.
                if (resultPopup.Canceled)
                    return;

                // Only the first value of the stream is awaited, so the flow does not wait for the
                // stream to complete.
                var byteArray = await _inveorFileService.CreateStream(twinData).Take(1);
                Logger.LogInformation($"Xml created...");

                // The name the user entered is joined with the fixed extension and placed under
                // the configured directory.
                var fileNameWithEnding = Path.Combine(_constants.FileDirPath, $"{resultPopup.Result}.{_constants.FileEnding}");

                await _osService.SaveFile(fileNameWithEnding, byteArray);

                Logger.LogInformation($"File saved!");

                ToastService.CreateSuccess(LanguageService.GetUI("Success_Title_File_Save"), "").Show();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error while saving file!");

                ToastService.CreateError(LanguageService.GetUI("Error_Title_Common"), LanguageService.GetUI("Error_File_Save_Common")).Show();
            }
        }

        public DelegateCommand SendWithEMailCommand
            => new DelegateCommand(async () => await GetDataAndSendWithEmail());

        async Task GetDataAndSendWithEmail()
        {
            try
            {
                // Same preparation as SaveToFile: twin data, a suggested name from the serial
                // number, the name prompt and the byte stream.
                var twinData = Twin.GetTwinData();
                Logger.LogInformation("Got twindata...");

                var serialNo = twinData?.EOLdata?.serial_nummer_string;

                var filename = _inveorFileService.Filename(serialNo);

                var resultPopup = await _popupService.ShowFileNameInput(filename, _constants.FileEnding);

                Logger.LogInformation($"Input result: Canceled:{resultPopup.Canceled} Name: {resultPopup.Result}");

                if (resultPopup.Canceled)
                    return;

                var byteArray = await _inveorFileService.CreateStream(twinData).Take(1);
                Logger.LogInformation($"Xml created...");

                // Unlike the save flow, no directory is added, because this name is passed to
                // SendMail together with the bytes and an empty string.
                var fileNameWithEnding = $"{resultPopup.Result}.{_constants.FileEnding}";
                var emailSent = await _osService.SendMail(_constants.MailRecipient, fileNameWithEnding, "", byteArray);
                // A false result is turned into an exception so that it takes the same
                // log-and-toast path as any other failure.
                if (!emailSent)
                    throw new Exception("Can't send e-mail");

                Logger.LogInformation($"E-Mail sent!");

                ToastService.CreateSuccess(LanguageService.GetUI("Success_Title_Email"), "").Show();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Can't get and send data via e-mail!");

                ToastService.CreateError(LanguageService.GetUI("Error_Title_Common"), LanguageService.GetUI("Error_Email_Common")).Show();
            }
        }

        public DelegateCommand SendFileToDeviceCommand
            => new DelegateCommand(async () => await SendFileToDevice());

        /// <summary>
        /// Opens the Bluetooth discovery page with the connect-and-send flag set to true, so that
        /// page can connect and send instead of only listing devices.
        /// </summary>
        Task SendFileToDevice()
        {
            return NavigationService.NavigateAsync(
                    "DiscoverBluetoothPage",
                    new NavigationParameters
                    {
                        { DiscoverBluetoothPageViewModel.ConnectAndSendParametersKey, true },
                    });
        }

        #endregion
    }
}
