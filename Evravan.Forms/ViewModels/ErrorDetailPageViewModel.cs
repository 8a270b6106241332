/*
 * Shows the details of one error record that is passed in through navigation under ErrorNavKey.
 * OnNavigatedTo reads the record, raises a change for ErrorName, and rebuilds Parameters with
 * seven measured values from the record. Each value is formatted with its unit. When the record is
 * null, the list is emptied and ErrorName returns an empty string.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Navigation;

namespace Evravan.Forms.ViewModels
{
	public class ErrorDetailPageViewModel : BaseConnectedStateViewModel
	{
		public const string ErrorNavKey = "ErrorNavKey";
		private readonly IErrorService _errorService;
		private ErrorInfo _errorInfo;

		public string ErrorName
		{
			get
			{
				// Guards bindings that read the name before a record arrives or when navigation
				// passed none.
				if (_errorInfo == null) return "";

				// Joins the numeric code with the name the error service resolves for it, e.g.
				// code 12 becomes "12: " followed by the result of GetName(12).
				return $"{_errorInfo.fehlercode}: {_errorService.GetName(_errorInfo.fehlercode)}";
			}
		}

		public ObservableCollection<NameValueItemModel<string>> Parameters { get; } = new ObservableCollection<NameValueItemModel<string>>();

		public ErrorDetailPageViewModel(
			ILogger logger,
			ILanguageService languageService,
			ICustomNavigationService navigationService,
			IDriveControlTwin twin,
			IToastService toastService,
			IErrorService errorService,
			IMachineStateService machineStateService
		) : base(
		logger,
			languageService,
			navigationService,
			twin,
			toastService,
			machineStateService
		)
		{
			_errorService = errorService;
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			// The record is replaced on every navigation to this page, so the list reflects the
			// most recent navigation.
			_errorInfo = (ErrorInfo)parameters[ErrorNavKey];

			if (_errorInfo == null)
			{
				// Clearing here keeps rows of an earlier record from staying visible when no
				// record is passed.
				Parameters.Clear();
				return;
			}

			// ErrorName is computed, so bound views reread it only when this change is raised.
			RaisePropertyChanged(nameof(ErrorName));
			UpdateParameterValues();
		}

		private void UpdateParameterValues()
		{
			// Clearing first keeps rows from piling up when the page is shown again with another
			// record.
			Parameters.Clear();

			// Each title ends with its unit in parentheses, and each value repeats the unit.
			// u_netz and u_motor use format 0, giving whole numbers. The others use 0.0, e.g.
			// 49.96 shows as 50.0. All use the current culture's decimal separator.
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetUI("ErrorInfo_Parameter_Title_FrequenzSollwert") + " (" + LanguageService.GetUI("Common_Parameter_Unit_FrequenzSollwert") + ")",
				Value = $"{_errorInfo.f_soll:0.0} {LanguageService.GetUI("Common_Parameter_Unit_FrequenzSollwert")}"
			});
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetUI("ErrorInfo_Parameter_Title_FrequenzIstwert") + " (" + LanguageService.GetUI("Common_Parameter_Unit_FrequenzIstwert") + ")",
				Value = $"{_errorInfo.f_mech_filter:0.0} {LanguageService.GetUI("Common_Parameter_Unit_FrequenzIstwert")}"
			});
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetUI("ErrorInfo_Parameter_Title_Netzspannung") + " (" + LanguageService.GetUI("Common_Parameter_Unit_Netzspannung") + ")",
				Value = $"{_errorInfo.u_netz:0} {LanguageService.GetUI("Common_Parameter_Unit_Netzspannung")}"
			});
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetUI("ErrorInfo_Parameter_Title_MotorspannungV") + " (" + LanguageService.GetUI("Common_Parameter_Unit_MotorspannungV") + ")",
				Value = $"{_errorInfo.u_motor:0} {LanguageService.GetUI("Common_Parameter_Unit_MotorspannungV")}"
			});
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetUI("ErrorInfo_Parameter_Title_MotorstromA") + " (" + LanguageService.GetUI("Common_Parameter_Unit_Motorstrom") + ")",
				Value = $"{_errorInfo.i_motor:0.0} {LanguageService.GetUI("Common_Parameter_Unit_Motorstrom")}"
			});
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetUI("ErrorInfo_Parameter_Title_Zwischenkreisspannung") + " (" + LanguageService.GetUI("Common_Parameter_Unit_Zwischenkreisspannung") + ")",
				Value = $"{_errorInfo.u_zk:0.0} {LanguageService.GetUI("Common_Parameter_Unit_Zwischenkreisspannung")}"
			});
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetUI("ErrorInfo_Parameter_Title_Zwischenkreisleistung") + " (" + LanguageService.GetUI("Common_Parameter_Unit_Zwischenkreisleistung") + ")",
				Value = $"{_errorInfo.p_zk:0.0} {LanguageService.GetUI("Common_Parameter_Unit_Zwischenkreisleistung")}"
			});
		}

		/// <summary>
		/// Setup happens in OnNavigatedTo, so start finishes at once with a completed task.
		/// </summary>
		public override Task StartAsync(INavigationParameters parametes)
		{
			return Task.FromResult(0);
		}
	}
}
