using Prism.Navigation;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public class CommonNavigationService : ICustomNavigationService
    {
        private readonly INavigationService _navigationService;

        public CommonNavigationService(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public virtual Task NavigateAsync(string name)
        {
            return _navigationService.NavigateAsync(name);
        }

        public virtual Task NavigateAsync(string name, NavigationParameters parameters)
        {
            return _navigationService.NavigateAsync(name, parameters);
        }

        public virtual async Task<bool> GoBackAsync()
        {
            // ConfigureAwait(false) lets the code after the await run off the UI thread, so the
            // result must not be used there to touch UI directly.
            var result = await _navigationService.GoBackAsync().ConfigureAwait(false);
            return result.Success;
        }

        public virtual Task ClearStackAndNavigateAsync(string name)
        {
            return _navigationService.NavigateAsync($"app:///{name}");
        }

        public virtual Task ClearStackAndNavigateAsync(string name, NavigationParameters parameters)
        {
            return _navigationService.NavigateAsync($"app:///{name}", parameters);
        }
    }
}
