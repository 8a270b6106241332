// Stand-in for Prism (Prism.Forms): the navigation interfaces and the navigation result.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);

        Task<INavigationResult> GoBackAsync();
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// A missing key gives null.
        /// </summary>
        object this[string key] { get; }

        bool ContainsKey(string key);
    }

    /// <summary>
    /// Called on a page and on its view model.
    /// </summary>
    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    /// <summary>
    /// Called on a page and on its view model once the page has left the navigation stack.
    /// </summary>
    public interface IDestructible
    {
        void Destroy();
    }
}
