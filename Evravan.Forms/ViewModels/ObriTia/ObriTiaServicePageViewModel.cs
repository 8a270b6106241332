/*
 * View model for a service page that shows two read-only rows, operating hours and hours left
 * until the next service, plus popup editors for parameters 152 and 153. StartAsync creates the
 * rows, adds them to Parameters and then starts three subscriptions. The first recomputes both
 * rows whenever operating data, the parameter dictionary or the active paraset changes. The second
 * builds the popups once from the first parameter dictionary, and the third re-raises the popup
 * properties whenever expert mode changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Navigation;
using static Evravan.Forms.Utils.DisposerExtensions;

namespace Evravan.Forms.ViewModels.ObriTia
{
	public class ObriTiaServicePageViewModel : BaseHamburgerViewModel
	{
		private readonly IParameterFactory _parameterFactory;
		private PopupParameterViewModel _nextService;
		private PopupParameterViewModel _nextServiceInterval;
		private NameValueItemModel<string> _timeActive;
		private NameValueItemModel<string> _timeTillService;

		public ObriTiaServicePageViewModel(
			ILogger logger,
			ILanguageService languageService,
			ICustomNavigationService navigationService,
			IDriveControlTwin twin,
			IToastService toastService,
			IExpertModeStatefulService expertModeStatefulService,
			IMachineStateService machineStateService,
			INavigationBuilderService navigationBuilderService,
			IParameterFactory parameterFactory
		) : base(
				logger,
				languageService,
				navigationService,
				twin,
				toastService,
				expertModeStatefulService,
				machineStateService,
				navigationBuilderService
			)
		{
			_parameterFactory = parameterFactory;
		}

		/// <summary>
		/// The page has no HMI parameter index of its own.
		/// </summary>
		protected override HmiParameterIndex HmiParameterIndexForPage { get; } = HmiParameterIndex.Unknown;

		public PopupParameterViewModel NextService
		{
			get => _nextService;
			private set => SetProperty(ref _nextService, value);
		}

		public PopupParameterViewModel NextServiceInterval
		{
			get => _nextServiceInterval;
			set => SetProperty(ref _nextServiceInterval, value);
		}

		public override Task StartAsync(INavigationParameters parametes)
		{
			// The rows must exist before SubscribeOperatingData runs, because its callback writes
			// into them.
			_timeActive = new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("opdata_2h"),
				Value = "",
			};

			_timeTillService = new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("ObriTia_OpData_NextService"),
				Value = "",
			};

			Parameters.Add(_timeActive);
			Parameters.Add(_timeTillService);

			SubscribeOperatingData();
			SubscribePopupParameter();
			RaisePropertyChangedOnExpertModeChanged();

			return Task.FromResult(0);
		}

		public ObservableCollection<NameValueItemModel<string>> Parameters { get; } =
			new ObservableCollection<NameValueItemModel<string>>();

		private void RaisePropertyChangedOnExpertModeChanged()
		{
			ExpertModeStatefulService
				.Activated
				.Subscribe(
					activated =>
					{
						// The activated value is ignored. These notifications only make bindings
						// read NextService and NextServiceInterval again.
						RaisePropertyChanged(nameof(NextService));
						RaisePropertyChanged(nameof(NextServiceInterval));
					}
				)
				.DependsOn(this, nameof(RaisePropertyChangedOnExpertModeChanged));
		}

		private void SubscribeOperatingData()
		{
			// CombineLatest emits nothing until all three sources have produced a value, and after
			// that it emits on a change in any one of them.
			Twin
				.OperatingData
				.CombineLatest(
					Twin.Parameter,
					(opData, parameters) => new
					{
						OpData = opData,
						Parameters = parameters
					}
				)
				.CombineLatest(
					Twin.ActiveParaSet,
					(tuple, paraset) => new
					{
						tuple.OpData,
						tuple.Parameters,
						paraset
					}
				)
				.Schedule(CreateOn.NewThread)
				.Subscribe(
					tuple =>
					{
						var opData = tuple.OpData;
						var parameters = tuple.Parameters;
						var paraset = tuple.paraset;

						SetTimeActive(opData);
						SetHoursTillService(opData, parameters, paraset);
					},
					ex => Logger.LogError(ex, "Error file getting operating data!")
				)
				.DependsOn(this, nameof(SubscribeOperatingData));
		}

		private void SetHoursTillService(OperatingData operatingData, System.Collections.Generic.IDictionary<int, Parameter> parameters, Paraset paraset)
		{
			// Throws if the dictionary has no key 152.
			var nextServiceTime = GetValue(parameters[152], paraset);

			// The interval is read as hours. For example, with betriebs_zeit 9000 s and a
			// next-service value of 500, this gives 500 - 2 = 498, shown as "498 h". The result
			// goes negative once the operating hours pass the service mark.
			var timeLeft = nextServiceTime - GetTotalHoursFromSeconds(operatingData.betriebs_zeit);

			_timeTillService.Value = $"{timeLeft} h"; 
		}

		private void SetTimeActive(OperatingData operatingData)
		{
			_timeActive.Value = $"{GetTotalHoursFromSeconds(operatingData.betriebs_zeit)} h";
		}

		private static int GetTotalHoursFromSeconds(float seconds)
		{
			// Rounds down to whole hours, so 7199 s (about 1.9997 h) gives 1.
			return (int) Math.Floor(TimeSpan.FromSeconds(seconds).TotalHours);
		}

		private static float GetValue(Parameter parameter, Paraset paraset)
		{
			// Only Paraset.ActValue selects the actual value. Every other paraset uses the default
			// value.
			return paraset == Paraset.ActValue 
				? parameter.ValueAct 
				: parameter.ValueDef;
		}

		/// <summary>
		///    Subscribes to parameters, which will be displayed in a popup on a fixed location on the page support page
		/// </summary>
		private void SubscribePopupParameter()
		{
			// Take(1) means the popups are built from the first dictionary only, and later
			// parameter updates do not rebuild them.
			Twin
				.Parameter
				.Take(1)
				.Subscribe(
					parameters =>
					{
						// index 152 = next service
						NextService = _parameterFactory.CreatePopupViewModel(parameters[152]);
						// index 153 = interval of next service
						NextServiceInterval = _parameterFactory.CreatePopupViewModel(parameters[153]);
					},
					e => Logger.LogError(e, "Error while getting parameters!")
				)
				.DependsOn(this, nameof(SubscribePopupParameter));
		}

		public override void Dispose()
		{
			base.Dispose();
			// The base class is disposed first, and then the NextService popup is disposed if it
			// was created.
			NextService?.Dispose();
		}
	}
}
