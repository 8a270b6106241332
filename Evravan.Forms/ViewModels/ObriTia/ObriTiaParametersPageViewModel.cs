/*
 * View model for a parameters page that adds a two-way boost switch driven by the drive twin's SPS
 * registers. Machine state flows in from bit 6 of SpsOutput1 and sets IsBoostActive with change
 * notification, while user requests go into a subject. Two pipelines split those requests by the
 * value asked for: each writes a command word to SpsInput1, waits for an acknowledge bit on
 * SpsOutput1 (bit 7 to activate, bit 8 to deactivate), writes ConfirmHandshake, and then updates
 * the field and shows a toast. StartAsync sets up all these subscriptions before the base start
 * runs.
 */
using System;
using System.Reactive.Linq;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using static Evravan.Forms.Utils.DisposerExtensions;

namespace Evravan.Forms.ViewModels.ObriTia
{
	public class ObriTiaParametersPageViewModel : ParametersPageViewModel
	{
		private const uint ActivateBoostCommand = 4;
		private const uint DeactivateBoostCommand = 8;
		private const uint ConfirmHandshake = 0;
		private readonly Evravan.Forms.Services.IToast _boostToast;
		/// <summary>
		/// Receives every value written to IsBoostActive. A plain Subject keeps no history, so
		/// values written before StartAsync subscribes the pipelines are dropped.
		/// </summary>
		private readonly System.Reactive.Subjects.Subject<bool> _isBoostActivatedByUser = new System.Reactive.Subjects.Subject<bool>();
		private bool _isBoostActive;
		
		public ObriTiaParametersPageViewModel(
			ILogger logger,
			ICustomNavigationService navigationService,
			ILanguageService languageService,
			IDriveControlTwin twin,
			IToastService toastService,
			IParameterFactory parameterFactory,
			IParameterHelperService parameterHelperService,
			IExpertModeStatefulService expertModeStatefulService,
			IDeviceService deviceService,
			IMachineStateService machineStateService,
			INavigationBuilderService navigationBuilderService
		) :
			base(
				logger,
				navigationService,
				languageService,
				twin,
				toastService,
				parameterFactory,
				parameterHelperService,
				expertModeStatefulService,
				deviceService,
				machineStateService,
				navigationBuilderService
			)
		{
			_boostToast = ToastService.CreateSuccess(languageService.GetUI("ObriTia_ParametersPage_Boost_Activated"), "");
		}

		public bool IsBoostActive
		{
			get => _isBoostActive;
			// The setter only queues a request and does not store it, so the getter keeps
			// returning the previous state until the machine bit or the handshake changes the
			// field.
			set => _isBoostActivatedByUser.OnNext(value);
		}

		public override System.Threading.Tasks.Task StartAsync(INavigationParameters parametes)
		{
			SubscribeBoostActivatedByMachine();
			SubscribeBoostActivatedByUser();

			return base.StartAsync(parametes);
		}

		private void SubscribeBoostActivatedByMachine()
		{
			Twin
				.SpsOutput1
				.Select(data => data.IsBit6Set())
				.Subscribe(
					boostActive =>
					{
						// SetProperty raises IsBoostActive only when the machine-reported bit
						// differs from the stored value.
						SetProperty(ref _isBoostActive, boostActive, nameof(IsBoostActive));
					},
					e => Logger.LogError(e, "Error while activating boost!")
				)
				.DependsOn(this, nameof(SubscribeBoostActivatedByMachine));
		}

		private void SubscribeBoostActivatedByUser()
		{
			ActivateBoost();
			DeactivateBoost();
		}

		private void ActivateBoost()
		{
			// Take(1) ends this stream after the first output with bit 7 set. Each request
			// subscribes to it again, so every activation waits for its own acknowledgement.
			var handShake = Twin
				.SpsOutput1
				.Where(data => data.IsBit7Set())
				.Take(1);

			_isBoostActivatedByUser
				.Where(isActivated => isActivated)
				.Where(isActivated => isActivated != _isBoostActive)
				.SelectMany(_ => Twin.SetSpsInput1(ActivateBoostCommand))
				.SelectMany(_ => handShake)
				.SelectMany(_ => Twin.SetSpsInput1(ConfirmHandshake))
				.Schedule(CreateOn.NewThread, NextOn.UI)
				.Subscribe(
					_ =>
					{
						_isBoostActive = true;
						// The title is set again on each activation because the toast instance is
						// shared and the deactivation path changes it.
						_boostToast.Title = LanguageService.GetUI("ObriTia_ParametersPage_Boost_Activated");
						_boostToast.Show();
					},
					e => Logger.LogError(e, "Errir while activating boost!")
				)
				.DependsOn(this, nameof(ActivateBoost));
		}

		private void DeactivateBoost()
		{
			var handShake = Twin
				.SpsOutput1
				.Where(data => data.IsBit8Set())
				.Take(1);

			_isBoostActivatedByUser
				.Where(isActivated => !isActivated)
				.Where(isActivated => isActivated != _isBoostActive)
				.SelectMany(_ => Twin.SetSpsInput1(DeactivateBoostCommand))
				.SelectMany(_ => handShake)
				.SelectMany(_ => Twin.SetSpsInput1(ConfirmHandshake))
				.Schedule(CreateOn.NewThread, NextOn.UI)
				.Subscribe(
					_ =>
					{
						_isBoostActive = false;
						_boostToast.Title = LanguageService.GetUI("ObriTia_ParametersPage_Boost_Deactivated");
						_boostToast.Show();
					},
					e => Logger.LogError(e, "Error while deactivating boost!")
				)
				.DependsOn(this, nameof(DeactivateBoost));
		}
	}
}
