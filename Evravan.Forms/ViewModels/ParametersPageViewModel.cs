/*
 * Lists parameter groups taken from one snapshot of the twin's parameters and shows the parameters
 * of the selected group. StartAsync wires two subscriptions. An expert-mode signal rebuilds the
 * group list and selects the first group. A change of the selected group rebuilds Parameters. Both
 * rebuilds filter out censored parameters and parameters the expert-mode service hides. UI
 * collections are cleared through DoOnMainThread before refilling. The parameter view models
 * created for the current group are owned by a CompositeDisposable that is replaced on each group
 * change and disposed on Dispose.
 */
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Evravan.Forms.ViewModels
{
    public class ParametersPageViewModel : BaseHamburgerViewModel
    {
        private readonly IParameterFactory _parameterFactory;
        private readonly IParameterHelperService _parameterHelperService;
        private readonly IDeviceService _deviceService;
        /// <summary>
        /// Owns the view models now in Parameters. It is swapped for a new instance rather than
        /// reused, because an Rx CompositeDisposable that has already been disposed immediately
        /// disposes anything added to it later.
        /// </summary>
        private CompositeDisposable _compositeDisposable = new CompositeDisposable();
        private ParameterGroupModel _selectedParameterGroup;

        protected override HmiParameterIndex HmiParameterIndexForPage => HmiParameterIndex.Parametergruppen;

        public ObservableCollection<ParameterGroupModel> ParameterGroups { get; } = new ObservableCollection<ParameterGroupModel>();

        public ObservableCollection<AbstractParameterViewModel> Parameters { get; } = new ObservableCollection<AbstractParameterViewModel>();

        public ParameterGroupModel SelectedParameterGroup { get => _selectedParameterGroup; set => SetProperty(ref _selectedParameterGroup, value); }

        public ParametersPageViewModel(ILogger logger, ICustomNavigationService navigationService, ILanguageService languageService, IDriveControlTwin twin, IToastService toastService, IParameterFactory parameterFactory, IParameterHelperService parameterHelperService, IExpertModeStatefulService expertModeStatefulService, IDeviceService deviceService, IMachineStateService machineStateService, INavigationBuilderService navigationBuilderService)
            : base(logger, languageService, navigationService, twin, toastService, expertModeStatefulService, machineStateService, navigationBuilderService)
        {
            _parameterFactory = parameterFactory;
            _parameterHelperService = parameterHelperService;
            _deviceService = deviceService;
        }

        /// <summary>
        /// Groups load only when ExpertModeStatefulService.Activated emits, so they are rebuilt
        /// each time it does. The method returns an already completed task.
        /// </summary>
        public override Task StartAsync(INavigationParameters parametes)
        {
            SelectedParameterGroupChanged();
            LoadParameterGroupsOnExpertModeChanged();
            return Task.FromResult(0);
        }

        private void SelectedParameterGroupChanged()
        {
            // Null selections are skipped. Because SetProperty raises only on a different
            // reference, reassigning the same group object does not reload its parameters.
            this.OnPropertyChanges(p => p.SelectedParameterGroup)
                .Where(p => p != null)
                .Subscribe(p => ShowParametersForGroup(p.GroupNumber), e => Logger.LogError(e, "Error while selecting paramter group!"))
                .DependsOn(this, "SelectedParameterGroupChanged");
        }

        private void LoadParameterGroupsOnExpertModeChanged()
        {
            ExpertModeStatefulService.Activated
                .Subscribe(_ => LoadParameterGroups(), e => Logger.LogError(e, "Error while loading paramter groups in expert mode!"))
                .DependsOn(this, "LoadParameterGroupsOnExpertModeChanged");
        }

        private void LoadParameterGroups()
        {
            // Only the first snapshot is used. Its group numbers are made unique in order of first
            // appearance, so parameters in groups 3, 1, 3, 2 produce groups 3, 1, 2, unsorted.
            Twin.Parameter
                .Take(1)
                .Sample(Observable.FromAsync(() => DoOnMainThread(() => ParameterGroups.Clear()))) // Wait for ParameterGroups clear
                .SelectMany(x => x.Values)
                .Where(parameter => !_parameterHelperService.IsCensored(parameter.Index))
                .Where(ExpertModeStatefulService.CanShowParameter)
                .Select(parameter => parameter.GroupNumber)
                .Distinct()
                .Select(groupNumber => new ParameterGroupModel() { Title = GetParameterGroupName(groupNumber), GroupNumber = groupNumber })
                .Schedule(NextOn.UI)
                .Subscribe(
                    paramGroup => ParameterGroups.Add(paramGroup),
                    e => Logger.LogError(e, "Error while loading parameter groups!"),
                    () =>
                    {
                        // Every load creates new ParameterGroupModel objects, so this assignment
                        // always differs from the old selection and triggers
                        // ShowParametersForGroup. When no groups pass the filters, the previous
                        // selection is left untouched.
                        if (ParameterGroups.Count > 0)
                            SelectedParameterGroup = ParameterGroups[0];

                        RaisePropertyChanged("ParameterGroups");
                        RaisePropertyChanged("SelectedParameterGroup");
                    });
        }

        /// <summary>
        /// Looks up the localized key, for example Parameters_Group_5. If GetUI throws, it logs the
        /// missing key and falls back to a plain label such as "Group 5".
        /// </summary>
        private string GetParameterGroupName(int groupNumber)
        {
            try
            {
                return LanguageService.GetUI($"Parameters_Group_{groupNumber}");
            }
            catch
            {
                Logger.LogError($"Missing UI Key: Parameters_Group_{groupNumber}");
            }
            return $"Group {groupNumber}";
        }

        /// <summary>
        /// Turns a fire-and-forget main-thread dispatch into an awaitable task. The task completes
        /// only after the action has run, and any exception from the action reaches the awaiting
        /// caller instead of being lost on the UI thread.
        /// </summary>
        private Task DoOnMainThread(Action action)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();

            _deviceService.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    taskCompletionSource.TrySetResult(true);
                }
                catch (Exception e)
                {
                    taskCompletionSource.TrySetException(e);
                }
            });

            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Takes one snapshot of the parameters. On the UI thread it first disposes the previous
        /// group's view models and empties Parameters. Then it keeps this group's visible
        /// parameters ordered by GroupIndex and builds a view model for each one through the
        /// factory.
        /// </summary>
        private void ShowParametersForGroup(int groupNumber)
        {
            Twin.Parameter
                .Take(1)
                .SelectMany(async parameters =>
                {
                    await DoOnMainThread(() =>
                    {
                        // These steps run before any new view model is added. Otherwise the new
                        // items would land in the old container, or be disposed along with it.
                        _compositeDisposable.Dispose();
                        _compositeDisposable = new CompositeDisposable();
                        Parameters.Clear();
                    });
                    return parameters;
                })
                .SelectMany(parameters => parameters.Values
                    .Where(parameter => parameter.GroupNumber == groupNumber)
                    .Where(parameter => !_parameterHelperService.IsCensored(parameter.Index))
                    .Where(ExpertModeStatefulService.CanShowParameter)
                    .OrderBy(parameter => parameter.GroupIndex))
                .Select(_parameterFactory.CreateViewModel)
                .Schedule(CreateOn.NewThread, NextOn.UI)
                .Subscribe(
                    paramVm =>
                    {
                        Parameters.Add(paramVm);
                        // Registering each view model here ties its lifetime to the next group
                        // change or to Dispose.
                        _compositeDisposable.Add(paramVm);
                    },
                    e => Logger.LogError(e, $"Error whiel showing parameters for group: {groupNumber}"),
                    () => Logger.LogDebug("ShowParametersForGroup finished!"))
                .DependsOn(this, "ShowParametersForGroup");
        }

        /// <summary>
        /// Disposes the base first, then the current parameter view models. The field is set to
        /// null so that a later Dispose call skips it.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _compositeDisposable?.Dispose();
            _compositeDisposable = null;
            Parameters.Clear();
        }
    }
}
