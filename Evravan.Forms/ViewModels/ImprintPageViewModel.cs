/*
 * Shows the imprint page content, taking its web view source from the language service each time
 * the page starts.
 */
namespace Evravan.Forms.ViewModels
{
    using System.Threading.Tasks;
    using Evravan.Forms.Services;
    using Evravan.Forms.Utils;
    using Microsoft.Extensions.Logging;
    using Prism.Navigation;
    using Xamarin.Forms;

    public class ImprintPageViewModel : BaseHamburgerViewModel
    {
        #region Parameters

        WebViewSource _imprintContent;
        public WebViewSource ImprintContent
        {
            get => _imprintContent;
            set => this.SetProperty(ref _imprintContent, value);
        }

        #endregion

        protected override Evravan.Forms.Models.HmiParameterIndex HmiParameterIndexForPage
            => Evravan.Forms.Models.HmiParameterIndex.Unknown;

        public ImprintPageViewModel(
            ILogger logger,
            ICustomNavigationService navigationService,
            ILanguageService languageService,
            IDriveControlTwin twin,
            IToastService toastService,
            IExpertModeStatefulService expertModeStatefulService,
            IMachineStateService machineStateService,
            INavigationBuilderService navigationBuilderService)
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
        }

        /// <summary>
        /// Runs on every start, so the content is fetched again and follows the language selected
        /// at that moment.
        /// </summary>
        public override Task StartAsync(INavigationParameters parametes)
        {
            ImprintContent = LanguageService.GetImprint();

            return Task.FromResult(0);
        }
    }
}
