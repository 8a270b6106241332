/*
 * Extends the connected-state base with a hamburger menu whose items come from a navigation
 * builder service and whose contents follow expert mode. The constructor fills NavigationItems and
 * then subscribes twice to the expert-mode Activated stream. One subscription sends the user to
 * HomePage when the page's parameter can no longer be shown. The other rebuilds the menu, closes
 * it and swaps the activated and deactivated toasts on the UI scheduler. Subclasses name the
 * parameter guarding their page through HmiParameterIndexForPage and may override what a menu
 * selection does.
 */
using System;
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
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Evravan.Forms.ViewModels
{
    public abstract class BaseHamburgerViewModel : BaseConnectedStateViewModel
    {
        
        protected readonly IExpertModeStatefulService ExpertModeStatefulService;
        private readonly INavigationBuilderService _navigationBuilderService;
        private readonly IToast _expertModeActivatedToast;
        private readonly IToast _expertModeDeactivatedToast;
        /// <summary>
        /// Index checked against the twin's parameter list to decide whether the page stays
        /// reachable; Unknown means the page is never restricted.
        /// </summary>
        protected abstract HmiParameterIndex HmiParameterIndexForPage { get; }
        public DelegateCommand<BaseNavigationItemModel> NavigationItemSelectedCommand => new DelegateCommand<BaseNavigationItemModel>(async d => await NavigationItemSelected(d));

        public DelegateCommand LangIconTappedCommand => new DelegateCommand(async () => await NavigationService.ClearStackAndNavigateAsync("LanguageSelectionPage"));
        private bool _isHamburgerMenuVisible;

        public bool IsHamburgerMenuVisible
        {
            get => _isHamburgerMenuVisible;
            set => SetProperty(ref _isHamburgerMenuVisible, value);
        }
        
        public ObservableCollection<BaseNavigationItemModel> NavigationItems { get; } = new ObservableCollection<BaseNavigationItemModel>();

        protected BaseHamburgerViewModel(ILogger logger,
                                      ILanguageService languageService,
                                      ICustomNavigationService navigationService,
                                      IDriveControlTwin twin,
                                      IToastService toastService,
                                      IExpertModeStatefulService expertModeStatefulService,
                                      IMachineStateService machineStateService,
                                      INavigationBuilderService navigationBuilderService)
            :base(logger, languageService, navigationService, twin, toastService, machineStateService)
        {
            ExpertModeStatefulService = expertModeStatefulService;
            _navigationBuilderService = navigationBuilderService;
            
            CreateNavigationItems();
            WatchExpertModeHmiParamterReadLevelForPage();
            SubscribeIsActivatedChanges();
            _expertModeActivatedToast=  ToastService.CreateSuccess(languageService.GetUI("ExpertMode_Activated"), "");
            _expertModeDeactivatedToast=  ToastService.CreateSuccess(languageService.GetUI("ExpertMode_Deactivated"), "");
        }

        private void WatchExpertModeHmiParamterReadLevelForPage()
        {
            // Only values passed by WhereIsFalse reach the check, and the navigation task is
            // started without being awaited.
            ExpertModeStatefulService.Activated
                .WhereIsFalse()
                .Subscribe(_ =>
                {
                    //Wenn Seite nicht unter aktuellem Passwortlevel gesehen werden kann -> HomePage
                    if (!CanShowHmiParameter(HmiParameterIndexForPage))
                        NavigationService.ClearStackAndNavigateAsync("HomePage");
                })
                .DependsOn(this, "WatchExpertModeHmiParamterReadLevelForPage");
        }

        private bool CanShowHmiParameter(HmiParameterIndex idx)
        {
            // Unknown always passes; any other index passes only if the twin has a parameter with
            // that index and the expert-mode service allows showing it. Example: for index 12 with
            // no parameter 12 in Twin.HmiParameter the result is false and the page navigates
            // home.
            return idx == HmiParameterIndex.Unknown ||
                   Twin.HmiParameter.Any(p => p.Index == (ushort)idx && ExpertModeStatefulService.CanShowParameter(p));
        }

        private void CreateNavigationItems()
        {
            // Clearing first keeps a rebuild after an expert-mode change from appending duplicates
            // of the previous items.
            NavigationItems.Clear();

            _navigationBuilderService.GetItems()
                                     .ForEach(item => NavigationItems.Add(item));
        }

        private void SubscribeIsActivatedChanges()
        {
            // Skip(1) ignores the first value the stream delivers and DistinctUntilChanged ignores
            // repeats, so the menu is rebuilt only on an actual change. Example: values false,
            // true, true, false are handled as true once and then false once.
            ExpertModeStatefulService.Activated
                                     .Skip(1)
                                     .DistinctUntilChanged()
                                     .Schedule(NextOn.UI)
                                     .Subscribe(isActivated =>
                                     {
                                             CreateNavigationItems();
                                             IsHamburgerMenuVisible = false;
                                         // Showing one toast and hiding the other keeps only the
                                         // toast for the latest state visible when the mode flips
                                         // quickly.
                                         if (isActivated)
                                         {
                                             _expertModeActivatedToast.Show();
                                             _expertModeDeactivatedToast.Hide();
                                         }
                                         else
                                         {
                                             _expertModeDeactivatedToast.Show();
                                             _expertModeActivatedToast.Hide();
                                         }
                                     })
                                     .DependsOn(this, "SubscribeIsActivatedChanges");
        }

        protected virtual async Task NavigationItemSelected(BaseNavigationItemModel navitem)
        {
            // Items without a navigation task are ignored; awaiting the task lets a subclass
            // override run code once navigation finishes.
            if(navitem.NavigationTask == null) return;
            await navitem.NavigationTask();
        }
        
        /// <summary>
        /// Builds the image file name from the selected language's locale; for example, locale de
        /// gives lang_de.png.
        /// </summary>
        public virtual ImageSource LanguageLogoImage =>
            ImageSource.FromFile($"lang_{LanguageService.SelectedLanguage.LocaleFromLanguage()}.png");
    }
}
