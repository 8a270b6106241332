/*
 * Keeps a view of the drive twin's active and historic errors in sync, lets the user open one
 * error in detail and confirms active errors. StartAsync sets up three subscriptions: online time,
 * the combined error streams and expert mode activation, which decides whether the history is
 * shown. Each error emission clears both collections, then refills them through the error service,
 * with IsLoading marking the work in progress. ResolveErrors calls ConfirmErrors on the twin and
 * then runs SubscribeErrors again so the lists are rebuilt.
 */
using System;
using System.Collections.Generic;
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
using static Evravan.Forms.Utils.CreateOn;
using static Evravan.Forms.Utils.NextOn;
using static Evravan.Forms.Utils.ReactiveUtils;
using static Prism.Navigation.NavigationParameters;

namespace Evravan.Forms.ViewModels
{
    public class ErrorPageViewModel : BaseHamburgerViewModel
    {
        private readonly IErrorService _errorService;

        private bool _isLoading;

        private long _timeOnline;
        
        private bool _isErrorHistoryAvailable;

        protected override HmiParameterIndex HmiParameterIndexForPage => HmiParameterIndex.Unknown;

        /// <summary>
        /// Each read of this expression-bodied property builds a new command. The active list and
        /// the history list both route the tapped item to ErrorSelected.
        /// </summary>
        public DelegateCommand<ErrorItemModel> ActErrorSelectedCommand =>
            new DelegateCommand<ErrorItemModel>(async error => await ErrorSelected(error));

        public DelegateCommand<ErrorItemModel> HistErrorSelectedCommand =>
            new DelegateCommand<ErrorItemModel>(async error => await ErrorSelected(error));

        public DelegateCommand ResolveErrorsCommand => new DelegateCommand(async () => await ResolveErrors());

        public ObservableRangeCollection<ErrorItemModel> ActErrors { get; } =
            new ObservableRangeCollection<ErrorItemModel>();

        public ObservableRangeCollection<ErrorItemModel> HistoryErrors { get; } =
            new ObservableRangeCollection<ErrorItemModel>();

        public bool HasActErrors => ActErrors.Any();
        
        public bool HasHistoryErrors => HistoryErrors.Any();

        /// <summary>
        /// False on an empty list. With two entries where one has IsAct set, All fails and the
        /// result is false.
        /// </summary>
        public bool CanResolveErrors => ActErrors.Any() && ActErrors.All(x => !x.IsAct);
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public long TimeOnline
        {
            get => _timeOnline;
            private set => SetProperty(ref _timeOnline, value);
        }
        
        public bool IsErrorHistoryAvailable
        {
            get => _isErrorHistoryAvailable;
            set => SetProperty(ref _isErrorHistoryAvailable, value);
        }

        public ErrorPageViewModel(ILogger logger, ICustomNavigationService navigationService,
            ILanguageService languageService, IDriveControlTwin twin, IToastService toastService,
            IErrorService errorService, IExpertModeStatefulService expertModeStatefulService,
            IMachineStateService machineStateService, INavigationBuilderService navigationBuilderService) : base(logger,
            languageService, navigationService, twin, toastService, expertModeStatefulService, machineStateService,
            navigationBuilderService)
        {
            _errorService = errorService;
        }


        public override Task StartAsync(INavigationParameters parametes)
        {
            SubscribeTimeOnline();
            SubscribeErrors();
            SubscribeExpertModeActivated();
            // Pushes the current flag to bindings before the expert mode stream has emitted
            // anything.
            RaisePropertyChanged(nameof(IsErrorHistoryAvailable));
            return Task.FromResult(0);
        }

        private void SubscribeExpertModeActivated()
        {
            // On each activation the error-memory HMI parameter is looked up by its Fehlerspeicher
            // index. If the twin lacks it, WhereNotNull drops the emission and the flag keeps its
            // previous value.
            ExpertModeStatefulService.Activated
                .Select(_ =>
                    Twin.HmiParameter.FirstOrDefault(p => p.Index == (ushort)HmiParameterIndex.Fehlerspeicher)).WhereNotNull()
                .Select(errorHmiParameter => ExpertModeStatefulService.CanShowParameter(errorHmiParameter))
                .Subscribe(canShowErrorHist => IsErrorHistoryAvailable = canShowErrorHist)
                .DependsOn(this);
        }

        private void SubscribeTimeOnline()
        {
            Twin.ZeitAmNetz.Subscribe(time => TimeOnline = time)
                .DependsOn(this, nameof(Twin.ZeitAmNetz));
        }

        private void SubscribeErrors()
        {
            // CombineLatest emits only after both streams have produced a value. From then on,
            // each new value from either stream is paired with the latest value of the other.
            Twin.ErrorInfo.CombineLatest(Twin.GetCurrentAndLatchErrors,
                    (histErros, currAndLes) => (histErros, currAndLes))
                .Prepare(() => { IsLoading = true; })
                .Schedule(CreateOn.NewThread, UI)
                .Subscribe(errors =>
                {
                    // Both lists are cleared first so each emission replaces the previous contents
                    // instead of appending to them.
                    HistoryErrors.Clear();
                    ActErrors.Clear();
                    // Newest history entries come first. For example, time stamps 5, 9 and 7 are
                    // ordered 9, 7, 5.
                    var histErrors = errors.histErros.OrderByDescending(x => x.time_stamp).ToList();
                    var (currErrors, latErrors) = errors.currAndLes;
                    AddErrors(histErrors, (currErrors, latErrors));

                    IsLoading = false;
                }, e =>
                {
                    // Resets the loading flag so the view does not stay in a loading state. The
                    // lists keep whatever they held before.
                    IsLoading = false;
                    Logger.LogError(e, "Error while getting error infos!");
                }).DependsOn(this);
        }

        private void AddErrors(IList<ErrorInfo> errors, (IList<CurrentError> curr, IList<CurrentError> lat) currAndLes)
        {
            // An empty history still lists the current and latched errors (without their history
            // entry) and raises the Has* flags again.
            //create errors for the list
            ActErrors.AddRange(_errorService.CreateActErrors(errors, currAndLes.curr, currAndLes.lat));
            HistoryErrors.AddRange(_errorService.CreateHistoryErrors(errors));

            // These properties are computed from the collections and have no setter, so bindings
            // learn of changes only through these explicit notifications.
            RaisePropertyChanged(nameof(HasActErrors));
            RaisePropertyChanged(nameof(HasHistoryErrors));
            RaisePropertyChanged(nameof(CanResolveErrors));
        }

        private async Task ErrorSelected(ErrorItemModel error)
        {
            // The detail page receives the underlying error object, not the list item, under the
            // key it defines.
            var navParams = new NavigationParameters {{ErrorDetailPageViewModel.ErrorNavKey, error.Error}};
            await NavigationService.NavigateAsync("ErrorDetailPage", navParams);
        }

        private async Task<bool> ResolveErrors()
        {
            // SubscribeErrors is handed to DoComplete so the error lists are reloaded after the
            // confirmation task finishes.
            return await Observable.FromAsync(() => Twin.ConfirmErrors())
                .DoComplete(SubscribeErrors)
                .Schedule(CreateOn.NewThread);
        }
    }
}
