/*
 * Builds the name/value rows of a device information screen. StartAsync subscribes to
 * Twin.OperatingData and keeps only the first value, storing it in a field. The rows are built
 * only in the completion callback, which then clears IsLoading. The Prepare step sets IsLoading
 * and empties the list. Most row values come from the twin's EOL and software version data, the
 * rest from that stored operating data. Titles are protocol texts from the language service, and
 * units are UI texts.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms.Converters;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Navigation;

namespace Evravan.Forms.ViewModels
{
	public class DeviceInfoPageViewModel : BaseHamburgerViewModel
	{
		/// <summary>
		/// Set by the subscription in StartAsync and read only by AddParametersToScreen, which runs
		/// after the stream completes.
		/// </summary>
		private OperatingData _operatingData;
		private bool _isLoading;

		public ObservableCollection<NameValueItemModel<string>> Parameters { get; } = new ObservableCollection<NameValueItemModel<string>>();

		protected override HmiParameterIndex HmiParameterIndexForPage => HmiParameterIndex.Unknown;

		public bool IsLoading
		{
			get => _isLoading;
			set => SetProperty(ref _isLoading, value);
		}

		public DeviceInfoPageViewModel(
			ILogger logger,
			ICustomNavigationService navigationService,
			ILanguageService languageService,
			IDriveControlTwin twin,
			IToastService toastService,
			IExpertModeStatefulService expertModeStatefulService,
			IMachineStateService machineStateService,
			INavigationBuilderService navigationBuilderService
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
		}

		public override Task StartAsync(INavigationParameters parametes)
		{
			// Take(1) ends the stream after its first value, and that completion fills the list.
			// If the stream errors instead, only the log entry is written: the completion callback
			// does not run, so no rows are added and IsLoading is left as it was.
			Twin.OperatingData
				.Prepare(() =>
				{
					IsLoading = true;

					Parameters.Clear();
				})
				.Take(1)
				.Subscribe(
					operatingData => _operatingData = operatingData,
					e => { Logger.LogError(e, "Error while getting operating data!"); },
					() =>
					{
						AddParametersToScreen();

						IsLoading = false;
					}
				)
				.DependsOn(this, nameof(DeviceInfoPageViewModel));

			return Task.FromResult(0);
		}

		private void AddParametersToScreen()
		{
			// These first rows read the twin's EOL and version data directly, not the stored
			// operating data item.
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("eoldata_6h"),
				Value = Twin.EOLdata.serial_nummer_string
			});
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("eoldata_ch"),
				Value = Twin.EOLdata.inveor_variante_string
			});
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("version_1h"),
				Value = Twin.VersionSW.appl_aktuelle_applikationsversion_string
			});
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("version_2h"),
				Value = Twin.VersionSW.openpcs_aktuelle_openpcsversion_string
			});
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("version_3h"),
				Value = Twin.VersionSW.entwicklungsversion_string
			});

			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("eoldata_5h"),
				Value = Twin.EOLdata.artikel_nummer_string
			});
			// float.MinValue marks a missing power class value. In that case the row is skipped
			// and the list has one row fewer than otherwise.
			if (_operatingData.leistungsklasse != float.MinValue)
			{
				Parameters.Add(new NameValueItemModel<string>
				{
					Title = LanguageService.GetProtocol("opdata_7h"),
					Value = _operatingData.leistungsklasse.ToString(CultureInfo.CurrentCulture)
				});
			}

			// Operating times are formatted by TimestampConverter. The counts and averages below
			// use ToString or the N format, both in the current culture.
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("opdata_1h"),
				Value = TimestampConverter.GetFormattedTimestamp(_operatingData.netz_betriebs_zeit)
			});

			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("opdata_2h"),
				Value = TimestampConverter.GetFormattedTimestamp(_operatingData.betriebs_zeit)
			});
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("opdata_3h"),
				Value = _operatingData.power_on_zyklen.ToString()
			});
			// N gives two decimals with the current culture's separators, e.g. 41.256 shows as
			// 41.26 before the unit.
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("opdata_4h"),
				Value = $"{_operatingData.igbt_temp_mittel:N} {LanguageService.GetUI("Common_Parameter_Unit_Temperatur")}"
			});
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("opdata_5h"),
				Value = $"{_operatingData.i_motor_peak_mittel:N} {LanguageService.GetUI("Common_Parameter_Unit_Motorstrom")}"
			});
			// The energy value is divided by 1000 before formatting. For example, a stored 123456
			// becomes 123.456 and is shown as 123.46 under N, followed by the energy unit.
			Parameters.Add(new NameValueItemModel<string>
			{
				Title = LanguageService.GetProtocol("opdata_6h"),
				Value = $"{_operatingData.energie_elektr_gesamt / 1000f:N} {LanguageService.GetUI("Common_Parameter_Unit_Energie")}"
			});
		}
	}
}
