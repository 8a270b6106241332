/*
 * Lists every supported language as a selectable item with a flag image and a localized title, and
 * marks the language that is currently active. Taps only move the selection mark between items;
 * the language service changes only when the apply command runs, after which the navigation stack
 * is cleared and the home page is opened. The _selectedLanguageModel field tracks the marked item
 * across both commands.
 */
namespace Evravan.Forms.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Evravan.Forms.Services;
    using Evravan.Forms.ViewModels.Models;
    using Microsoft.Extensions.Logging;
    using Prism.Commands;
    using Prism.Navigation;
    using Xamarin.Forms;

    public class LanguageSelectionPageViewModel : BaseHamburgerViewModel
    {
        #region Fields

        protected override Evravan.Forms.Models.HmiParameterIndex HmiParameterIndexForPage
            => Evravan.Forms.Models.HmiParameterIndex.Unknown;

        readonly IConstants _constants;

        #endregion

        #region Commands

        public DelegateCommand<LanguageItemModel> LanguageSelectedCommand
            => new DelegateCommand<LanguageItemModel>(LanguageSelected);

        public DelegateCommand ApplySelectedLanguageCommand
            => new DelegateCommand(async () => await ApplySelectedLanguage());

        #endregion

        public LanguageSelectionPageViewModel(
            ILogger logger,
            ICustomNavigationService navigationService,
            ILanguageService languageService,
            IDriveControlTwin twin,
            IToastService toastService,
            IExpertModeStatefulService expertModeStatefulService,
            IMachineStateService machineStateService,
            INavigationBuilderService navigationBuilderService,
            IConstants constants)
            : base(
                logger,
                languageService,
                navigationService,
                twin,
                toastService,
                expertModeStatefulService,
                machineStateService,
                navigationBuilderService)
        {
            _constants = constants;

            // Builds one item per entry in SupportedLanguages, in the configured order.
            foreach (var lang in _constants.SupportedLanguages)
                LanguageValues.Add(CreateModel(lang));

            // Starts from the item matching the language service's current language, or null if
            // none matches.
            _selectedLanguageModel = LanguageValues.FirstOrDefault(x => x.Selected);
        }

        public ObservableCollection<LanguageItemModel> LanguageValues { get; } = new ObservableCollection<LanguageItemModel>();

        /// <summary>
        /// Both the image file and the UI text key come from the locale; for example, a locale of
        /// "de" gives lang_de.png and LanguageSelectionPage_Cell_de_Title.
        /// </summary>
        public LanguageItemModel CreateModel(SupportedLanguage lang) =>
            new LanguageItemModel
            {
                Language = lang,
                Image = ImageSource.FromFile($"lang_{lang.LocaleFromLanguage()}.png"),
                Title = LanguageService.GetUI($"LanguageSelectionPage_Cell_{lang.LocaleFromLanguage()}_Title"),
                Selected = LanguageService.SelectedLanguage == lang,
            };

        /// <summary>
        /// The item currently marked as selected; only LanguageSelected changes it after
        /// construction.
        /// </summary>
        LanguageItemModel _selectedLanguageModel;

        public override Task StartAsync(INavigationParameters parametes) => Task.FromResult(0);

        void LanguageSelected(LanguageItemModel languageModel)
        {
            // Tapping the item that is already selected changes nothing.
            if (_selectedLanguageModel == languageModel)
                return;

            // Clears the old mark before setting the new one, so at most one item shows as
            // selected.
            _selectedLanguageModel.Selected = false;

            _selectedLanguageModel = languageModel;
            _selectedLanguageModel.Selected = true;
        }

        async Task ApplySelectedLanguage()
        {
            // The setter is called only when the language actually changes.
            if (LanguageService.SelectedLanguage != _selectedLanguageModel.Language)
                LanguageService.SelectedLanguage = _selectedLanguageModel.Language;

            // Clearing the stack removes the pages that were opened under the previous language
            // and makes the home page the new root.
            await NavigationService.ClearStackAndNavigateAsync("HomePage");
        }
    }
}
