/*
 * Backs the opening page of the identification flow: NextCommand pushes
 * MototidentifikationStatusPage onto the navigation stack. StartAsync only returns a finished
 * task, so this page sets up no subscriptions.
 */
using Evravan.Forms.Services;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;

namespace Evravan.Forms.ViewModels
{
    public class MototidentifikationStartPageViewModel : BaseConnectedStateViewModel
    {
        public DelegateCommand NextCommand => new DelegateCommand(async () => await NavigationService.NavigateAsync("MototidentifikationStatusPage"));

        public MototidentifikationStartPageViewModel(ILogger logger, ILanguageService languageService, ICustomNavigationService navigationService, IDriveControlTwin twin, IToastService toastService, IMachineStateService machineStateService) : base(logger, languageService, navigationService, twin, toastService, machineStateService)
        {
        }

        public override Task StartAsync(INavigationParameters parametes)
        {
            return Task.FromResult(0);
        }
    }
}
