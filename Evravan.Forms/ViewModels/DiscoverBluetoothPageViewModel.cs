/*
 * Lists nearby Bluetooth devices and connects to the one the user picks. On start it records
 * whether the caller asked to send data afterwards. It also begins polling every 500 ms whether
 * Bluetooth is on, showing or hiding an error toast. A discovery then fills BluetoothDevices until
 * a configured timeout. Picking a device tries to connect for up to 60 seconds. On success the
 * device is handed to the drive control service and one of two pages is opened on a cleared stack;
 * on failure an error toast appears. The toast's ActivateBtCommand enables Bluetooth and starts
 * discovery again.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Reactive.Linq;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Evravan.Forms.ViewModels
{
	public class DiscoverBluetoothPageViewModel : BaseViewModel
	{
		/// <summary>
		/// The key only has to be present, with any value, for the page opened after connecting to
		/// become SendDataToDevicePage.
		/// </summary>
		public const string ConnectAndSendParametersKey = "ConnectAndSendParametersKey";

		private bool _gotoSendDataToDevice = false;
		private bool _isLoading;
		private readonly IBluetoothService _bluetoothService;
		private readonly ILogger _logger;
		private readonly IConstants _constants;
		private readonly ICustomNavigationService _navigationService;
		private readonly IDriveControlService _driveControlService;
		private readonly IDeviceService _deviceService;
		private readonly IToastService _toastService;
		private readonly ILanguageService _languageService;
		private readonly IIntervalService _intervalService;

		public ObservableCollection<IBluetoothDevice> BluetoothDevices { get; } = new ObservableCollection<IBluetoothDevice>();

		public bool IsLoading
		{
			get => _isLoading;
			private set => SetProperty(ref _isLoading, value);
		}

		/// <summary>
		/// These three commands are expression-bodied, so each read of the property creates a new
		/// command object.
		/// </summary>
		public DelegateCommand RefreshCommand => new DelegateCommand(
			DiscoverDevices
		);
		public DelegateCommand<IBluetoothDevice> DeviceSelectedCommand => new DelegateCommand<IBluetoothDevice>(
			async (d) => await DeviceSelected(d)
		);
		public DelegateCommand BackCommand => new DelegateCommand(
			async () => await _navigationService.GoBackAsync()
		);
		/// <summary>
		/// Built once in the constructor, so it already exists when CheckBluetoothEnabled hands it
		/// to the toast.
		/// </summary>
		public DelegateCommand ActivateBtCommand { get; }

		public DiscoverBluetoothPageViewModel(
			ILogger logger,
			IConstants constants,
			IBluetoothService bluetoothService,
			ICustomNavigationService navigationService,
			IDriveControlService driveControlService,
			IDeviceService deviceService,
			IToastService toastService,
			ILanguageService languageService,
			IIntervalService intervalService
		)
		{
			_logger = logger;
			_constants = constants;
			_bluetoothService = bluetoothService;
			_navigationService = navigationService;
			_driveControlService = driveControlService;
			_deviceService = deviceService;
			_toastService = toastService;
			_languageService = languageService;
			_intervalService = intervalService;

			ActivateBtCommand = new DelegateCommand(
				async () => await ActivateBtAndDiscover()
			);
		}

		public override Task StartAsync(INavigationParameters parametes)
		{
			// Null parameters leave the flag false. The flag is only ever set here, never reset.
			if (parametes?.ContainsKey(ConnectAndSendParametersKey) == true) _gotoSendDataToDevice = true;

			// An exception from either call is logged and the page still starts. If
			// CheckBluetoothEnabled throws, discovery is not attempted.
			try
			{
				CheckBluetoothEnabled();
				DiscoverDevices();
			}
			catch (Exception e)
			{
				_logger.LogError(e, "Error while starting page!");
			}
			return Task.FromResult(0);
		}

		private void CheckBluetoothEnabled()
		{
			// One toast instance is created up front, and the polling loop below only toggles its
			// visibility.
			var btNotEnabledNotification = _toastService.CreateError(
				_languageService.GetUI("Error_Title_Common"),
				_languageService.GetUI("Error_Desc_BtIsOff"),
				ActivateBtCommand,
				ActivateBtCommand
			);

			// Each tick rereads IsBluetoothEnabled. A truthy result hides the toast and anything
			// else shows it, so switching Bluetooth off on this page brings the error back within
			// about half a second.
			_intervalService
				.Interval(TimeSpan.FromMilliseconds(500))
				.Select(t => _bluetoothService.IsBluetoothEnabled())
				.Subscribe((isEnabled) =>
				{
					if (isEnabled.IsTruthy()) btNotEnabledNotification.Hide();
					else btNotEnabledNotification.Show();
				})
				.DependsOn(this, nameof(CheckBluetoothEnabled));
		}

		private void DiscoverDevices()
		{
			// With Bluetooth off, no discovery starts and the list keeps its current entries.
			// ActivateBtAndDiscover calls this again after enabling Bluetooth.
			if (_bluetoothService.IsBluetoothEnabled().IsFalsy()) return;

			_bluetoothService
				.ListBluetoothDevices()
				.Prepare(() => IsLoading = true)
				.Prepare(() => BluetoothDevices.Clear())
				.TakeUntil(DateTimeOffset.Now.Add(_constants.BluetoothDiscoveryTimeout))
				.Subscribe(
					device => BluetoothDevices.Add(device),
					e => { _logger.LogError(e, "Error while discovering devices!"); IsLoading = false; },
					() => IsLoading = false
				).DependsOn(this, nameof(DiscoverDevices));
		}

		private async Task DeviceSelected(IBluetoothDevice selectedDevice)
		{
			try
			{
				_logger.LogDebug("connecting...");

				// Connect is given 60 seconds. A false result and a thrown exception both end in
				// the same connection error toast, differing only in what is logged.
				if (await selectedDevice.Connect(TimeSpan.FromSeconds(60)))
				{
					_driveControlService.Device = selectedDevice;
					// The selected device is stored before navigating. The navigation call is run
					// through the device service's main-thread invoker.
					if (_gotoSendDataToDevice) await _deviceService.BeginInvokeOnMainThreadAsync(async () => { await _navigationService.ClearStackAndNavigateAsync("SendDataToDevicePage"); });
					else await _deviceService.BeginInvokeOnMainThreadAsync(async () => { await _navigationService.ClearStackAndNavigateAsync("ConnectDevicePage"); });
				}
				else
				{
					_toastService.CreateError(_languageService.GetUI("Error_Title_Common"), _languageService.GetUI("DiscoverBluetoothPage_Error_Connection")).Show();
					_logger.LogDebug($"could not connect to: {selectedDevice.Name} ({selectedDevice.Address})");
				}
			}
			catch (Exception e)
			{
				_toastService.CreateError(_languageService.GetUI("Error_Title_Common"), _languageService.GetUI("DiscoverBluetoothPage_Error_Connection")).Show();
				_logger.LogError(e, "Error while connecting to device!");
			}
		}

		private async Task ActivateBtAndDiscover()
		{
			// Discovery starts only after EnableBluetooth completes. If Bluetooth is still
			// reported off then, DiscoverDevices returns without searching.
			await _bluetoothService.EnableBluetooth();
			DiscoverDevices();
		}
	}
}
