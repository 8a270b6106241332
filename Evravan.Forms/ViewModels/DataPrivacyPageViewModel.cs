/*
 * Backs a page that shows a data-privacy web view and a toggle for the CrashlyticsActivated
 * setting. On start, the toggle is first seeded from persistent storage. A subscription is then
 * made that writes every later change of the property back to storage. Last, the web view content
 * is fetched from the language service.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using Prism.Navigation;
using Xamarin.Forms;

namespace Evravan.Forms.ViewModels
{
	public class DataPrivacyPageViewModel : BaseHamburgerViewModel
	{
		private readonly IPersistentStorageService _persistentStorageService;

		private WebViewSource _dataPrivacyContent;
		private bool _crashlyticsActivated;

		protected override HmiParameterIndex HmiParameterIndexForPage => HmiParameterIndex.Unknown;

		public WebViewSource DataPrivacyContent
		{
			get => _dataPrivacyContent;
			set => SetProperty(ref _dataPrivacyContent, value);
		}

		public bool CrashlyticsActivated
		{
			get => _crashlyticsActivated;
			set => SetProperty(ref _crashlyticsActivated, value);
		}

		public DataPrivacyPageViewModel(
			ILogger logger,
			ICustomNavigationService navigationService,
			ILanguageService languageService,
			IDriveControlTwin twin,
			IToastService toastService,
			IPersistentStorageService persistentStorageService,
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
			_persistentStorageService = persistentStorageService;
		}

		/// <summary>
		/// Does all setup synchronously and returns an already completed task. The navigation
		/// parameters are not read.
		/// </summary>
		public override Task StartAsync(INavigationParameters parametes)
		{
			CrashlyticsActivated = _persistentStorageService.CrashlyticsActivated;

			SubscribeCrashlyticsActivated();

			DataPrivacyContent = LanguageService.GetDataPrivacy();

			return Task.FromResult(0);
		}

		private void SubscribeCrashlyticsActivated()
		{
			// Only changes of the bound property reach storage, so the user's toggle is kept
			// across sessions. DependsOn registers the subscription with this view model under
			// this method's name.
			this.OnPropertyChanges(x => x.CrashlyticsActivated).Subscribe(isActivated =>
			{
				_persistentStorageService.CrashlyticsActivated = isActivated;
			}).DependsOn(this, nameof(SubscribeCrashlyticsActivated));
		}
	}
}
