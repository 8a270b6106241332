/*
 * Redirects two page names to their ObriTia counterparts and passes every other name unchanged to
 * CommonNavigationService. All four navigation overrides map the name first, so the stack-clearing
 * forms get the same redirect. GoBackAsync is inherited untouched.
 */
using Prism.Navigation;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public class ObriTiaNavigationService : CommonNavigationService
    {
        private readonly IDictionary<string, string> _siteMapping = new Dictionary<string, string>
        {
            { "HomePage", "ObriTiaHomePage" },
            { "ParametersPage", "ObriTiaParametersPage" }
        };

        public ObriTiaNavigationService(INavigationService navigationService) : base(navigationService)
        {
        }

        public override Task NavigateAsync(string name, NavigationParameters parameters)
        {
            return base.NavigateAsync(MapName(name), parameters);
        }

        public override Task NavigateAsync(string name)
        {
            return base.NavigateAsync(MapName(name));
        }

        public override Task ClearStackAndNavigateAsync(string name)
        {
            return base.ClearStackAndNavigateAsync(MapName(name));
        }

        public override Task ClearStackAndNavigateAsync(string name, NavigationParameters parameters)
        {
            return base.ClearStackAndNavigateAsync(MapName(name), parameters);
        }

        /// <summary>
        /// Uses an exact, case-sensitive key match: "HomePage" becomes "ObriTiaHomePage", while
        /// "homepage" stays as it is. A null name makes ContainsKey throw.
        /// </summary>
        private string MapName(string name)
        {
            return _siteMapping.ContainsKey(name)
                ? _siteMapping[name]
                : name;
        }
    }
}
