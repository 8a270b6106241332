/*
 * Drives the first commissioning page: once the twin publishes its parameter dictionary, eight
 * entries are wrapped as popup view models and each one's ActValue is watched. Every ActValue
 * change re-evaluates two conditions: whether the six values checked in TypenSchildValuesAreSet
 * are all positive, and whether Stratorwiderstand passes its threshold. These two conditions drive
 * both the enabled state and the highlight of the start and next buttons. Commands are rebuilt on
 * every property read, so raising a property change for a command is how the bound view
 * re-evaluates its CanExecute. The motor-type dropdown holds a single localized placeholder entry.
 */
using System;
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

namespace Evravan.Forms.ViewModels
{
    public class CommissioningOnePageViewModel : BaseHamburgerViewModel
    {
        /// <summary>
        /// Threshold used by StratorwiderstandIsSet after 0.001 has already been subtracted from
        /// the value, so the effective minimum is about 0.0011.
        /// </summary>
        private const float StratorwiderstandDelta = 0.0001f;
        /// <summary>
        /// Supplied by the constructor and used only in SetParameterProperties to wrap the raw
        /// parameters.
        /// </summary>
        private readonly IParameterFactory _parameterFactory;

        private PopupParameterViewModel _motorstrom;
        private PopupParameterViewModel _motorleistung;
        private PopupParameterViewModel _motordrehzahl;
        private PopupParameterViewModel _motorfrequenz;
        private PopupParameterViewModel _motorspannung;
        private PopupParameterViewModel _motorCosP;
        private PopupParameterViewModel _stratorwiderstand;
        private PopupParameterViewModel _streuInduk;
        private DropDownParameterItemViewModel _selectedMotorTyp;
        private bool _startMotoridentifikationCommandHighlight;
        private bool _nextCommandHighlight;

        protected override HmiParameterIndex HmiParameterIndexForPage =>
            HmiParameterIndex.AutoMotorident;

        /// <summary>
        /// A new DelegateCommand is built on every read, so its CanExecute is evaluated fresh
        /// whenever the view re-reads this property after RaiseCanExecuteChanged. It is enabled
        /// only when TypenSchildValuesAreSet and StratorwiderstandIsSet both hold.
        /// </summary>
        public DelegateCommand NextCommand => new DelegateCommand(
            async () => await NavigationService.NavigateAsync("CommissioningTwoPage"),
            NextCommandCanExecute);

        /// <summary>
        /// Also rebuilt on every read, and enabled once the six values in TypenSchildValuesAreSet
        /// are positive, whatever Stratorwiderstand holds.
        /// </summary>
        public DelegateCommand StartMotoridentifikationCommand => new DelegateCommand(
            async () => await NavigationService.NavigateAsync("MototidentifikationStartPage"),
            StartMotoridentifikationCommandCanExecute);

        /// <summary>
        /// Has no CanExecute delegate, so it is always enabled; it clears the navigation stack
        /// rather than pushing a page.
        /// </summary>
        public DelegateCommand QuitCommand => new DelegateCommand(
            async () => await NavigationService.ClearStackAndNavigateAsync("HomePage"));

        /// <summary>
        /// All eight parameter properties stay null until the first parameter dictionary arrives,
        /// which is why every check below tests for null first.
        /// </summary>
        public PopupParameterViewModel Motorstrom
        {
            get => _motorstrom;
            private set => SetProperty(ref _motorstrom, value);
        }

        public PopupParameterViewModel Motorleistung
        {
            get => _motorleistung;
            private set => SetProperty(ref _motorleistung, value);
        }

        public PopupParameterViewModel Motordrehzahl
        {
            get => _motordrehzahl;
            private set => SetProperty(ref _motordrehzahl, value);
        }

        public PopupParameterViewModel Motorfrequenz
        {
            get => _motorfrequenz;
            private set => SetProperty(ref _motorfrequenz, value);
        }

        public PopupParameterViewModel Motorspannung
        {
            get => _motorspannung;
            private set => SetProperty(ref _motorspannung, value);
        }

        public PopupParameterViewModel MotorCosP
        {
            get => _motorCosP;
            private set => SetProperty(ref _motorCosP, value);
        }

        public PopupParameterViewModel Stratorwiderstand
        {
            get => _stratorwiderstand;
            private set => SetProperty(ref _stratorwiderstand, value);
        }
        
        public PopupParameterViewModel StreuInduk
        {
            get => _streuInduk;
            private set => SetProperty(ref _streuInduk, value);
        }

        public DropDownParameterItemViewModel SelectedMotorTyp
        {
            get => _selectedMotorTyp;
            private set => SetProperty(ref _selectedMotorTyp, value);
        }

        /// <summary>
        /// Cleared and refilled in place rather than replaced, since the property has no setter.
        /// </summary>
        public ObservableCollection<DropDownParameterItemViewModel> MotorTypen { get; } =
            new ObservableCollection<DropDownParameterItemViewModel>();

        /// <summary>
        /// True only while the six values are set and Stratorwiderstand is not; see
        /// SetButtonHighlights.
        /// </summary>
        public bool StartMotoridentifikationCommandHighlight
        {
            get => _startMotoridentifikationCommandHighlight;
            private set => SetProperty(ref _startMotoridentifikationCommandHighlight, value);
        }

        public bool NextCommandHighlight
        {
            get => _nextCommandHighlight;
            private set => SetProperty(ref _nextCommandHighlight, value);
        }

        public CommissioningOnePageViewModel(
            ILogger logger,
            ICustomNavigationService navigationService,
            ILanguageService languageService,
            IDriveControlTwin twin,
            IToastService toastService,
            IParameterFactory parameterFactory,
            IExpertModeStatefulService expertModeStatefulService,
            IMachineStateService machineStateService,
            INavigationBuilderService navigationBuilderService) : base(logger, languageService,
            navigationService, twin, toastService, expertModeStatefulService,
            machineStateService, navigationBuilderService)
        {
            _parameterFactory = parameterFactory;
        }

        /// <summary>
        /// Returns a completed task at once, and the real setup happens later inside the
        /// subscription callback. Take(1) means only the first dictionary the twin publishes is
        /// used, so later parameter updates do not rebuild the popup view models.
        /// </summary>
        public override Task StartAsync(INavigationParameters parametes)
        {
            SetMotorTypenAndSelectedMotorTyp();
            Twin.Parameter.Take(1).Schedule(CreateOn.NewThread, NextOn.UI)
                .Subscribe(data =>
                {
                    // Must run first: SubscribeOnActValueChanged dereferences the eight properties
                    // and would throw NullReferenceException if they were still null.
                    SetParameterProperties(data);
                    SubscribeOnActValueChanged();
                    // Refreshes commands and highlights for the values just loaded, without
                    // waiting for an ActValue change.
                    RaiseCanExecuteChanged();
                    SetButtonHighlights();
                })
                .DependsOn(this, "StartAsync");

            return Task.FromResult(0);
        }

        private void SetMotorTypenAndSelectedMotorTyp()
        {
            // Clearing first keeps repeated StartAsync calls from adding duplicate placeholder
            // entries.
            MotorTypen.Clear();
            MotorTypen.Add(new DropDownParameterItemViewModel()
            {
                Title = LanguageService.GetUI("Commissioning_One_MotorTyp")
            });
            // The only entry is the localized placeholder, so the selection is always index 0.
            SelectedMotorTyp = MotorTypen[0];
        }

        /// <summary>
        /// Each indexer lookup throws KeyNotFoundException if the twin's dictionary lacks that key,
        /// which aborts the remaining assignments. Every assignment raises PropertyChanged through
        /// SetProperty.
        /// </summary>
        private void SetParameterProperties(IDictionary<int, Parameter> parameterDic)
        {
            Motorstrom = _parameterFactory.CreatePopupViewModel(parameterDic[326]).DependsOn(this, "Motorstrom");
            Motorleistung = _parameterFactory.CreatePopupViewModel(parameterDic[327]).DependsOn(this, "Motorleistung");
            Motordrehzahl = _parameterFactory.CreatePopupViewModel(parameterDic[329]).DependsOn(this, "Motordrehzahl");
            Motorfrequenz = _parameterFactory.CreatePopupViewModel(parameterDic[330]).DependsOn(this, "Motorfrequenz");
            Stratorwiderstand = _parameterFactory.CreatePopupViewModel(parameterDic[371]).DependsOn(this, "Stratorwiderstand");
            StreuInduk = _parameterFactory.CreatePopupViewModel(parameterDic[373]).DependsOn(this, "StreuInduk");
            Motorspannung = _parameterFactory.CreatePopupViewModel(parameterDic[324]).DependsOn(this, "Motorspannung");
            MotorCosP = _parameterFactory.CreatePopupViewModel(parameterDic[328]).DependsOn(this, "MotorCosP");
        }

        /// <summary>
        /// All eight subscriptions run the same refresh. StreuInduk takes part in neither
        /// TypenSchildValuesAreSet nor StratorwiderstandIsSet, so its changes recompute an
        /// unchanged result.
        /// </summary>
        private void SubscribeOnActValueChanged()
        {
            Motorstrom.OnPropertyChanges(x => x.ActValue)
                .Subscribe(_ =>
                {
                    RaiseCanExecuteChanged();
                    SetButtonHighlights();
                })
                .DependsOn(this, "MotorstromActValueChanged");
            Motorleistung.OnPropertyChanges(x => x.ActValue)
                .Subscribe(_ =>
                {
                    RaiseCanExecuteChanged();
                    SetButtonHighlights();
                })
                .DependsOn(this, "MotorleistungActValueChanged");
            Motordrehzahl.OnPropertyChanges(x => x.ActValue)
                .Subscribe(_ =>
                {
                    RaiseCanExecuteChanged();
                    SetButtonHighlights();
                })
                .DependsOn(this, "MotordrehzahlActValueChanged");
            Motorfrequenz.OnPropertyChanges(x => x.ActValue)
                .Subscribe(_ =>
                {
                    RaiseCanExecuteChanged();
                    SetButtonHighlights();
                })
                .DependsOn(this, "MotorfrequenzActValueChanged");
            Stratorwiderstand.OnPropertyChanges(x => x.ActValue)
                .Subscribe(_ =>
                {
                    RaiseCanExecuteChanged();
                    SetButtonHighlights();
                })
                .DependsOn(this, "StratorwiderstandActValueChanged");
            StreuInduk.OnPropertyChanges(x => x.ActValue)
                .Subscribe(_ =>
                {
                    RaiseCanExecuteChanged();
                    SetButtonHighlights();
                })
                .DependsOn(this, "StreuIndukActValueChanged");
            Motorspannung.OnPropertyChanges(x => x.ActValue)
                .Subscribe(_ =>
                {
                    RaiseCanExecuteChanged();
                    SetButtonHighlights();
                })
                .DependsOn(this, "MotorspannungActValueChanged");
            MotorCosP.OnPropertyChanges(x => x.ActValue)
                .Subscribe(_ =>
                {
                    RaiseCanExecuteChanged();
                    SetButtonHighlights();
                })
                .DependsOn(this, "MotorCosPActValueChanged");
        }

        /// <summary>
        /// Raising PropertyChanged for the command properties makes bindings fetch new
        /// DelegateCommand instances, whose CanExecute then reflects the current values.
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            RaisePropertyChanged(nameof(StartMotoridentifikationCommand));
            RaisePropertyChanged(nameof(NextCommand));
        }

        private bool NextCommandCanExecute()
        {
            return TypenSchildValuesAreSet() && StratorwiderstandIsSet();
        }

        private bool StartMotoridentifikationCommandCanExecute()
        {
            return TypenSchildValuesAreSet();
        }

        /// <summary>
        /// The two flags are never both true. Start is highlighted while Stratorwiderstand is still
        /// unset, Next once it is set, and neither while any of the six values is zero or negative.
        /// For example, all six positive and Stratorwiderstand at 0.001 gives Start true and Next
        /// false.
        /// </summary>
        private void SetButtonHighlights()
        {
            StartMotoridentifikationCommandHighlight = TypenSchildValuesAreSet() &&
                                                       !(StratorwiderstandIsSet());

            NextCommandHighlight = TypenSchildValuesAreSet() &&
                                   StratorwiderstandIsSet();
        }

        /// <summary>
        /// Covers six values; Stratorwiderstand and StreuInduk are not part of this check. Zero
        /// counts as not set, so a value of 0 in any of the six disables both commands.
        /// </summary>
        private bool TypenSchildValuesAreSet()
        {
            return Motorstrom != null && Motorstrom.ActValue > 0 &&
                   Motorleistung != null && Motorleistung.ActValue > 0 &&
                   Motordrehzahl != null && Motordrehzahl.ActValue > 0 &&
                   Motorfrequenz != null && Motorfrequenz.ActValue > 0 &&
                   Motorspannung != null && Motorspannung.ActValue > 0 &&
                   MotorCosP != null && MotorCosP.ActValue > 0;
        }

        /// <summary>
        /// Subtracting 0.001 and then comparing with 0.0001 requires an ActValue of about 0.0011 or
        /// more. A value of 0.001 gives 0, which fails, while 0.002 gives 0.001, which passes.
        /// Float rounding can decide values right at the boundary.
        /// </summary>
        private bool StratorwiderstandIsSet()
        {
            return Stratorwiderstand != null &&
                   Stratorwiderstand.ActValue - 0.001f >= StratorwiderstandDelta;
        }
    }
}
