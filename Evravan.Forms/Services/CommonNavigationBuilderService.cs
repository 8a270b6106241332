/*
 * Builds the side-menu entries from the connected drive twin and wires each entry to navigation,
 * the expert-mode switch or closing the connection. GetItems is a lazy iterator: it resolves the
 * twin when enumeration starts and checks each optional entry against the twin's HMI parameters
 * and data source. The expert-mode switch is wired in two steps. The first step reads the current
 * state once. The second step subscribes to later changes, and that subscription is kept in
 * SubscriptionDisposables. That collection is emptied again whenever the menu is rebuilt, the
 * connection is closed or the service is disposed.
 */
using Evravan.Forms.Models;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evravan.Forms.Services
{
    public class CommonNavigationBuilderService : IDisposable, INavigationBuilderService
    {
        private readonly ILogger _log;
        private readonly ILanguageService _languageService;
        private readonly ICustomNavigationService _navigationService;
        private readonly IExpertModeStatefulService _expertModeStatefulService;
        private readonly IOSService _osService;
        /// <summary>
        /// Holds the live expert-mode change subscription; Clear disposes its contents but the
        /// collection stays usable, so the next GetItems enumeration can add a fresh one.
        /// </summary>
        protected readonly CompositeDisposable SubscriptionDisposables = new CompositeDisposable();

        public CommonNavigationBuilderService(ILogger log, ILanguageService languageService, ICustomNavigationService navigationService, IExpertModeStatefulService expertModeStatefulService, IOSService osService)
        {
            _log = log;
            _languageService = languageService;
            _navigationService = navigationService;
            _expertModeStatefulService = expertModeStatefulService;
            _osService = osService;
        }

        /// <summary>
        /// An entry is allowed only if the twin has an HMI parameter with that index and the
        /// expert-mode service allows showing that parameter; no matching parameter gives false.
        /// </summary>
        protected virtual bool CanShowHmiParameter(HmiParameterIndex idx, IDriveControlTwin twin)
        {
            return twin.HmiParameter.Any(p => p.Index == (ushort)idx && _expertModeStatefulService.CanShowParameter(p));
        }
        /// <summary>
        /// Items are produced lazily, so nothing below runs until the caller enumerates;
        /// enumerating twice runs it twice, clearing the previous subscriptions and building a new
        /// switch.
        /// </summary>
        public virtual IEnumerable<BaseNavigationItemModel> GetItems()
        {
            SubscriptionDisposables.Clear();
            // Resolved once per enumeration and captured by the close-connection command, so that
            // command acts on the twin that was current when the menu was built.
            var twin = IoC.Get<IDriveControlTwin>();
            yield return new ImageNavigationItemModel
            {
                Title = _languageService.GetUI("HamburgerMenu_NavItem_Home"),
                Image = ImageSource.FromFile("iconsNaviBersicht.png"),
                NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("HomePage")
            };

            // Commissioning is hidden while the twin's data comes from a file, even when the HMI
            // parameter permits it; manual control below follows the same rule.
            if (CanShowHmiParameter(HmiParameterIndex.AutoMotorident, twin) && twin.DataSource != DataSource.File)
            {

                yield return new ImageNavigationItemModel
                {
                    Title = _languageService.GetUI("HamburgerMenu_NavItem_Commissioning"),
                    Image = ImageSource.FromFile("iconsNaviInbetriebnahme.png"),
                    NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("CommissioningOnePage")
                };
            }
            if (CanShowHmiParameter(HmiParameterIndex.Parametergruppen, twin))
            {
                yield return new ImageNavigationItemModel
                {
                    Title = _languageService.GetUI("HamburgerMenu_NavItem_Parameter"),
                    Image = ImageSource.FromFile("iconsNaviParameter.png"),
                    NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("ParametersPage")
                };
            }
            if (CanShowHmiParameter(HmiParameterIndex.IstWerte, twin))
            {
                yield return new ImageNavigationItemModel
                {
                    Title = _languageService.GetUI("HamburgerMenu_NavItem_ActValues"),
                    Image = ImageSource.FromFile("iconsNaviIstwerte.png"),
                    NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("ActValuesPage")
                };
            }
            if(CanShowHmiParameter(HmiParameterIndex.Steuern, twin) && twin.DataSource != DataSource.File)
            {
                yield return new ImageNavigationItemModel
                {
                    Title = _languageService.GetUI("HamburgerMenu_NavItem_ManControl"),
                    Image = ImageSource.FromFile("iconsNaviSteuerung.png"),
                    NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("ControlPage")
                };
            }
            // Errors and device information have no condition, so with no permitted HMI parameters
            // the menu holds Home, these two, the close button and the imprint entry.
            yield return new ImageNavigationItemModel
            {
                Title = _languageService.GetUI("HamburgerMenu_NavItem_Errors"),
                Image = ImageSource.FromFile("iconsNaviFehler.png"),
                NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("ErrorPage")
            };
            yield return new ImageNavigationItemModel
            {
                Title = _languageService.GetUI("HamburgerMenu_NavItem_DeviceInfos"),
                Image = ImageSource.FromFile("iconsNaviGerTeinformation.png"),
                NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("DeviceInfoPage")
            };

            // The switch starts off and is corrected asynchronously once the expert-mode state
            // arrives.
            if (CanShowHmiParameter(HmiParameterIndex.Expertenmodus, twin))
            {
                var expertModeItem = new SwitchNavigationItemModel
                {
                    Title = _languageService.GetUI("HamburgerMenu_NavItem_Expertmode"),
                    IsActivated = false
                };
                GetActivatedStateAndSubscribeActivate(expertModeItem, twin);
                yield return expertModeItem;
            }

            // The async lambda is awaited inside the command, so disconnect failures are logged by
            // CloseConnection rather than surfacing here.
            yield return new ButtonNavigationItemModel
            {
                Title = _languageService.GetUI("HamburgerMenu_Button_CloseConnection"),
                Command = new DelegateCommand(async () => await CloseConnection(twin))
            };

            yield return new MultilinkNavigationItemModel
            {
                Title = _languageService.GetUI("HamburgerMenu_NavItem_Imprint"),
                Title2 = _languageService.GetUI("HamburgerMenu_NavItem_Privacy"),
                AppVersion = _osService.GetAppVersion(),
                Command = new DelegateCommand(async () => await _navigationService.ClearStackAndNavigateAsync("ImprintPage")),
                Command2 = new DelegateCommand(async () => await _navigationService.ClearStackAndNavigateAsync("DataPrivacyPage"))
            };
        }
        /// <summary>
        /// Takes only the first Activated value. The switch is set to that value before the change
        /// subscription exists, so this initial assignment is not sent back to the expert-mode
        /// service as a user change.
        /// </summary>
        protected virtual void GetActivatedStateAndSubscribeActivate(SwitchNavigationItemModel expertModeItem, IDriveControlTwin twin)
        {

            _expertModeStatefulService.Activated
                .Take(1)
                .Subscribe(activated => {
                    expertModeItem.IsActivated = activated;
                    SubscribeExpertModeActivatedChanged(expertModeItem, twin);
                }, (ex) => _log.LogError(ex, "Couldn't change expert mode"));
        }
        /// <summary>
        /// Each toggle calls SetActivated. If that call reports Canceled, the switch is flipped
        /// back; otherwise it shows the returned state. For example, switching on and cancelling
        /// sets IsActivated to !true, which is false. Consecutive identical results are dropped,
        /// and the update runs on the UI thread.
        /// </summary>
        protected virtual void SubscribeExpertModeActivatedChanged(SwitchNavigationItemModel expertModeItem, IDriveControlTwin twin)
        {
            var disposable = expertModeItem
                                        .OnPropertyChanges(itm => itm.IsActivated)
                                        .SelectMany(isActivated => _expertModeStatefulService.SetActivated(twin, isActivated))
                                        .DistinctUntilChanged()
                                        .Schedule(NextOn.UI)
                                        .Subscribe(result => expertModeItem.IsActivated = result.Canceled ? !expertModeItem.IsActivated : result.Result,
                                                (ex) => _log.LogError(ex, "Couldn't change expert mode activation"));
            SubscriptionDisposables.Add(disposable);
        }
        /// <summary>
        /// Navigates to the start page first, then leaves manual mode and resets the control page
        /// before tearing down the device. Only the teardown steps are guarded; a failure in
        /// navigation or in SetInManualMode propagates to the caller.
        /// </summary>
        protected virtual async Task CloseConnection(IDriveControlTwin twin)
        {
            await _navigationService.ClearStackAndNavigateAsync("StartPage");
            twin.SetInManualMode(false);
            ControlPageViewModel.Reset();
            try
            {
                // Clearing subscriptions before disconnecting stops the expert-mode switch from
                // reacting while the device goes away.
                SubscriptionDisposables.Clear();
                await twin?.Device.Disconnect();
                twin?.Device.Dispose();
            }
            catch (Exception e)
            {
                // Disconnect and dispose errors are logged and swallowed, so the caller still ends
                // on the start page.
                _log.LogError(e, "Error while disconnecting!");
            }
        }

        public virtual void Dispose()
        {
            // Clear disposes the held subscriptions, and Dispose then marks the collection itself
            // disposed.
            SubscriptionDisposables.Clear();
            SubscriptionDisposables.Dispose();
        }
    }
}
