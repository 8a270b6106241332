/*
 * Builds the hamburger-menu entries for this device variant as a lazily produced sequence. Home,
 * Units, Service, Errors, Device infos, Close connection and the imprint/privacy entry are always
 * produced. The other entries depend on CanShowHmiParameter for an HMI parameter index;
 * Commissioning and manual Control are also hidden when the twin reads from a file. Each
 * navigation entry clears the navigation stack and then opens its page by name, and titles are
 * read through GetUI at the time each item is built.
 */
using Evravan.Forms.Models;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Ioc;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace Evravan.Forms.Services
{
    public class ObriTiaNavigationBuilderService : CommonNavigationBuilderService
    {
        private readonly ILanguageService _languageService;
        private readonly ICustomNavigationService _navigationService;
        private readonly IOSService _osService;

        public ObriTiaNavigationBuilderService(ILogger log, ILanguageService languageService,
            ICustomNavigationService navigationService, IExpertModeStatefulService expertModeStatefulService,
            IOSService osService) : base(log, languageService, navigationService, expertModeStatefulService, osService)
        {
            _languageService = languageService;
            _navigationService = navigationService;
            _osService = osService;
        }

        #region HamburgerPage

        /// <summary>
        /// Because this is an iterator, the Clear call and the twin lookup run when enumeration
        /// starts, not when GetItems is called. They run again on every fresh enumeration, and each
        /// enumeration creates new item objects.
        /// </summary>
        public override IEnumerable<BaseNavigationItemModel> GetItems()
        {
            SubscriptionDisposables.Clear();
            // The twin is resolved once per enumeration; the visibility checks and the
            // close-connection command all use this same instance.
            var twin = IoC.Get<IDriveControlTwin>();

            // Titles are fixed when the item is created, so after a language change the menu shows
            // new texts only once the sequence is enumerated again.
            yield return new ImageNavigationItemModel()
            {
                Title = _languageService.GetUI("HamburgerMenu_NavItem_Home"),
                Image = ImageSource.FromFile("iconsNaviBersicht.png"),
                NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("HomePage")
            };

            yield return new ImageNavigationItemModel()
            {
                Title = _languageService.GetUI("ObriTia_HamburgerMenu_NavItem_Units"),
                Image = ImageSource.FromFile("iconsNaviUnit.png"),
                NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("ObriTiaUnitPage")
            };


            // Commissioning needs both the AutoMotorident HMI parameter to be shown and a data
            // source other than File.
            if (CanShowHmiParameter(HmiParameterIndex.AutoMotorident, twin) && twin.DataSource != DataSource.File)
            {
                yield return new ImageNavigationItemModel()
                {
                    Title = _languageService.GetUI("HamburgerMenu_NavItem_Commissioning"),
                    Image = ImageSource.FromFile("iconsNaviInbetriebnahme.png"),
                    NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("CommissioningOnePage")
                };
            }

            if (CanShowHmiParameter(HmiParameterIndex.Parametergruppen, twin))
            {
                yield return new ImageNavigationItemModel()
                {
                    Title = _languageService.GetUI("HamburgerMenu_NavItem_Parameter"),
                    Image = ImageSource.FromFile("iconsNaviParameter.png"),
                    NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("ParametersPage")
                };
            }

            if (CanShowHmiParameter(HmiParameterIndex.IstWerte, twin))
            {
                yield return new ImageNavigationItemModel()
                {
                    Title = _languageService.GetUI("HamburgerMenu_NavItem_ActValues"),
                    Image = ImageSource.FromFile("iconsNaviIstwerte.png"),
                    NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("ActValuesPage")
                };
            }

            // The Service entry reuses the commissioning icon.
            yield return new ImageNavigationItemModel()
            {
                Title = _languageService.GetUI("ObriTia_HamburgerMenu_NavItem_Service"),
                Image = ImageSource.FromFile("iconsNaviInbetriebnahme.png"),
                NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("ObriTiaServicePage")
            };

            // Manual control follows the same rule as commissioning: it needs the Steuern HMI
            // parameter and a data source other than File.
            if (CanShowHmiParameter(HmiParameterIndex.Steuern, twin) && twin.DataSource != DataSource.File)
            {
                yield return new ImageNavigationItemModel()
                {
                    Title = _languageService.GetUI("HamburgerMenu_NavItem_ManControl"),
                    Image = ImageSource.FromFile("iconsNaviSteuerung.png"),
                    NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("ControlPage")
                };
            }

            yield return new ImageNavigationItemModel()
            {
                Title = _languageService.GetUI("HamburgerMenu_NavItem_Errors"),
                Image = ImageSource.FromFile("iconsNaviFehler.png"),
                NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("ErrorPage")
            };


            yield return new ImageNavigationItemModel()
            {
                Title = _languageService.GetUI("HamburgerMenu_NavItem_DeviceInfos"),
                Image = ImageSource.FromFile("iconsNaviGerTeinformation.png"),
                NavigationTask = () => _navigationService.ClearStackAndNavigateAsync("DeviceInfoPage")
            };

            if (CanShowHmiParameter(HmiParameterIndex.Expertenmodus, twin))
            {
                // IsActivated starts as false, and the item is passed to
                // GetActivatedStateAndSubscribeActivate with the twin before it is yielded.
                var expertModeItem = new SwitchNavigationItemModel()
                {
                    Title = _languageService.GetUI("HamburgerMenu_NavItem_Expertmode"),
                    IsActivated = false
                };
                GetActivatedStateAndSubscribeActivate(expertModeItem, twin);
                yield return expertModeItem;
            }

            // The command captures the twin resolved in this enumeration, not one looked up when
            // the button is pressed.
            yield return new ButtonNavigationItemModel()
            {
                Title = _languageService.GetUI("HamburgerMenu_Button_CloseConnection"),
                Command = new DelegateCommand(async () => await CloseConnection(twin))
            };

            // One item carries two links: Command opens the imprint page and Command2 the privacy
            // page, alongside the app version read once here.
            yield return new MultilinkNavigationItemModel()
            {
                Title = _languageService.GetUI("HamburgerMenu_NavItem_Imprint"),
                Title2 = _languageService.GetUI("HamburgerMenu_NavItem_Privacy"),
                AppVersion = _osService.GetAppVersion(),
                Command = new DelegateCommand(async () => await _navigationService.ClearStackAndNavigateAsync("ImprintPage")),
                Command2 = new DelegateCommand(async () => await _navigationService.ClearStackAndNavigateAsync("DataPrivacyPage"))
            };
        }

        #endregion
    }
}
