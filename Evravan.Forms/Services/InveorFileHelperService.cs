using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Evravan.Forms.Services.FakeServices;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Opens a data record (from the file list or from another app) in file mode: the fake twin
    /// gets the record's data and the app goes to the home page, as after reading a device.
    /// </summary>
    public class InveorFileHelperService : IInveorFileHelperService
    {
        private const string HomePage = "HomePage";

        private readonly ILogger _logger;
        private readonly IInveorFileService _inveorFileService;
        private readonly ILanguageService _languageService;
        private readonly ICustomNavigationService _navigationService;
        private readonly IToastService _toastService;
        private readonly ISchedulerProvider _schedulerProvider;

        public InveorFileHelperService(ILogger logger,
                                       IInveorFileService inveorFileService,
                                       ILanguageService languageService,
                                       ICustomNavigationService navigationService,
                                       IToastService toastService,
                                       ISchedulerProvider schedulerProvider)
        {
            _logger = logger;
            _inveorFileService = inveorFileService;
            _languageService = languageService;
            _navigationService = navigationService;
            _toastService = toastService;
            _schedulerProvider = schedulerProvider;
        }

        /// <summary>
        /// Reads and disposes the stream. Both callers start this without handling its failure (the
        /// file list drops the task, the Android activity awaits it in an async void), so a record
        /// that cannot be read or shown is logged and reported with the error toast
        /// Error_File_Open_Common here, and the returned task still completes normally. The app
        /// then stays where it is.
        /// </summary>
        public async Task HandleInveorFile(Stream stream, string name)
        {
            try
            {
                TwinData twinData;
                using (stream)
                {
                    // The file is read off the UI thread.
                    twinData = await _inveorFileService.ReadStream(stream)
                                                       .SubscribeOn(_schedulerProvider.TaskPool);
                }

                // Switching the twin, the language proxy and navigation belong on the UI thread.
                await Observable.FromAsync(() => ShowInFileMode(twinData, name))
                                .SubscribeOn(_schedulerProvider.Ui)
                                .ToTask()
                                .ConfigureAwait(false);

                _logger.LogInformation($"Data record '{name}' opened.");
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Can't open data record '{name}'!");
                ShowOpenError();
            }
        }

        private Task ShowInFileMode(TwinData twinData, string name)
        {
            // The same switch as StartPageViewModel.StartDemo: every page resolved from now on
            // gets a new FakeDriveControlTwin, which SetTwinData puts in DataSource.File.
            IoC.SetSingleton<IDriveControlTwin, FakeDriveControlTwin>();
            var twin = (FakeDriveControlTwin)IoC.Get<IDriveControlTwin>();
            twin.SetTwinData(twinData, name ?? string.Empty);

            // As ConnectDevicePageViewModel does after reading a device: parameter 257 to the
            // language service (null when the record has none), then the home page on a new stack.
            _languageService.Parameter257 = twinData.Parameter?.FirstOrDefault(p => p.Index == 257);
            return _navigationService.ClearStackAndNavigateAsync(HomePage);
        }

        private void ShowOpenError()
        {
            try
            {
                _schedulerProvider.Ui.Schedule(() =>
                {
                    try
                    {
                        _toastService.CreateError(_languageService.GetUI("Error_Title_Common"),
                                                  _languageService.GetUI("Error_File_Open_Common")).Show();
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Can't show the file error toast!");
                    }
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Can't show the file error toast!");
            }
        }
    }
}
