/*
 * Navigation by page name, with optional Prism NavigationParameters. The ClearStack variants take
 * the same arguments as the plain ones, and GoBackAsync returns a bool result.
 */
using Prism.Navigation;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public interface ICustomNavigationService
    {
        Task NavigateAsync(string name);
        Task NavigateAsync(string name, NavigationParameters parameters);
        Task ClearStackAndNavigateAsync(string name);
        Task ClearStackAndNavigateAsync(string name, NavigationParameters parameters);
        Task<bool> GoBackAsync();
    }
}
