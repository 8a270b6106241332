/*
 * Lists the data record files found in a configured directory, lets the user delete one after a
 * confirmation popup, and opens a chosen file through the file helper service. StartAsync only
 * starts the directory scan and returns a completed task. Files therefore fill in as the
 * subscription delivers them, while IsLoading is set. The scan and file opening both run as
 * reactive pipelines registered through DependsOn. Failures are logged, and for opening they are
 * also reported by an error toast.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation;

namespace Evravan.Forms.ViewModels
{
    public class ChooseDataRecordPageViewModel :BaseViewModel
    {
        private readonly ILogger _logger;
        private readonly ICustomNavigationService _navigationService;
        private readonly IOSService _osService;
        private readonly IConstants _constants;
        private readonly IInveorFileHelperService _inveorFileHelperService;
        private readonly IToastService _toastService;
        private readonly ILanguageService _languageService;

        private bool _isLoading;
        private readonly IPopupService _popupService;

        public DelegateCommand BackCommand => new DelegateCommand(async () => await _navigationService.GoBackAsync());
        public DelegateCommand<FileItemViewModel> FileSelectedCommand => new DelegateCommand<FileItemViewModel>(FileSelected);
        
        public bool IsLoading
        {
            get => _isLoading;
            private set => SetProperty(ref _isLoading, value);
        }

        public ObservableCollection<FileItemViewModel> Files { get; } = new ObservableCollection<FileItemViewModel>();
        
        public ChooseDataRecordPageViewModel(ILogger logger,
                                             ICustomNavigationService navigationService,
                                             IOSService osService,
                                             IConstants constants,
                                             IInveorFileHelperService inveorFileHelperService,
                                             IToastService toastService,
                                             ILanguageService languageService,
                                             IPopupService popupService)
        {
            _logger = logger;
            _navigationService = navigationService;
            _osService = osService;
            _constants = constants;
            _inveorFileHelperService = inveorFileHelperService;
            _toastService = toastService;
            _languageService = languageService;
            _popupService = popupService;
        }
        
        public override Task StartAsync(INavigationParameters parametes)
        {
            GetFiles();
            // The scan runs in the background; navigation does not wait for it.
            return Task.FromResult(0);
        }
        
        private void GetFiles()
        {
            try
            {
                // The listing is flattened into single paths and filtered by the configured ending
                // without regard to case, so with an ending .dat both a.dat and B.DAT are kept;
                // each kept path becomes an item titled with its name without extension, e.g.
                // /records/B.DAT gives B.
                Observable.FromAsync(() => _osService.FilesInDir(_constants.FileDirPath))
                    .Prepare(() => Files.Clear())
                    .Prepare(() => IsLoading = true)
                    .SelectMany(paths => paths)
                    .Where(path => path.EndsWith(_constants.FileEnding, StringComparison.InvariantCultureIgnoreCase))
                    .Schedule(CreateOn.NewThread)
                    .Subscribe(path => { 
                        // The delete command captures this item's path, so it targets the same
                        // file even after the list changes.
                        Files.Add(new FileItemViewModel(){ Title = Path.GetFileNameWithoutExtension(path), Path = path, DeleteCommand = new DelegateCommand(async ()=> await DeleteFile(path))});
                    }, e =>
                    {
                        _logger.LogError(e, "Can't read directory!"); },
                    () => IsLoading = false)
                    .DependsOn(this, "GetFiles");
            }catch (Exception e)
            {
                _logger.LogError(e, "Can't read directory!");
            }
        }

        private async Task DeleteFile(string path)
        {
            var result = await _popupService.ShowDeleteFileWarning();
            // If the user does not confirm, neither the file nor the list entry is touched; after
            // deleting, the first item with the same path is removed from Files.
            if(!result.Result) return;
            await _osService.DeleteFile(path);

            Files.Remove(Files.First(x => x.Path == path));
        }

        private void FileError(Exception e)
        {
            _logger.LogError(e, "File error!");
            _toastService.CreateError(_languageService.GetUI("Error_Title_Common"), _languageService.GetUI("Error_File_Open_Common")).Show();
            // IsLoading is reset here because a pipeline's completion callback does not run after
            // an error.
            IsLoading = false;
        }
        
        private void FileSelected(FileItemViewModel file)
        {
            try
            {
                // Observable.Return takes an already computed value, so OpenFile runs right here
                // on the calling thread and an exception from it lands in the catch block below;
                // HandleInveorFile runs inside Select and its exceptions reach the error callback.
                Observable.Return(_osService.OpenFile(file.Path))
                    .Select(stream => _inveorFileHelperService.HandleInveorFile(stream, file.Title))
                    .Prepare(() => IsLoading = true)
                    .Schedule(CreateOn.NewThread)
                    .Subscribe(_ => {
                    }, e =>
                    {
                        _logger.LogError(e, "Can't open file!");
                        FileError(e);
                    },
                    () => IsLoading = false)
                    .DependsOn(this, "FileSelected");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Can't open file!");
                FileError(e);
            }
        }
    }
}
