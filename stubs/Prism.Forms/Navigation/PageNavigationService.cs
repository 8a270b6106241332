// Stand-in for Prism (Prism.Forms): PageNavigationService, which navigates by page name over the application's modal stack.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Prism.Behaviors;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Only single page names are understood: "Name" pushes the page modally over the current
    /// one (or makes it the main page when there is none), "app:///Name" or "/Name" replaces the
    /// main page and destroys the old pages. Nothing is marshalled to the UI thread, and no method
    /// throws: failures are returned in the result.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        private readonly IContainerProvider _container;
        private readonly IApplicationProvider _applicationProvider;
        private readonly IPageBehaviorFactory _pageBehaviorFactory;

        public PageNavigationService(IContainerProvider container, IApplicationProvider applicationProvider, IPageBehaviorFactory pageBehaviorFactory)
        {
            _container = container;
            _applicationProvider = applicationProvider;
            _pageBehaviorFactory = pageBehaviorFactory;
        }

        /// <summary>
        /// True while a service of this kind pops or replaces pages, so that PrismApplicationBase
        /// does not handle those pops a second time.
        /// </summary>
        internal static bool IsChangingPages { get; private set; }

        public Task<INavigationResult> NavigateAsync(string name)
        {
            return NavigateAsync(name, null);
        }

        /// <summary>
        /// The part up to the first await runs synchronously, so the first navigation sets the main
        /// page before this method returns.
        /// </summary>
        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            try
            {
                var navigationParameters = new NavigationParameters();
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        navigationParameters.Add(parameter.Key, parameter.Value);
                    }
                }

                var isAbsolute = name.Contains("://") || name.StartsWith("/");
                var page = CreatePage(GetPageName(name));

                if (isAbsolute)
                {
                    ReplaceMainPage(page, navigationParameters);
                }
                else
                {
                    await PushPageAsync(page, navigationParameters);
                }

                return new NavigationResult { Success = true };
            }
            catch (Exception exception)
            {
                Debug.WriteLine($"Navigation to '{name}' failed: {exception}");
                return new NavigationResult { Exception = exception };
            }
        }

        /// <summary>
        /// Pops the top modal page; fails when only the main page is left.
        /// </summary>
        public async Task<INavigationResult> GoBackAsync()
        {
            try
            {
                var mainPage = _applicationProvider.MainPage;
                if (mainPage == null || mainPage.Navigation.ModalStack.Count == 0)
                {
                    throw new InvalidOperationException("There is no page to go back from; the main page cannot be popped.");
                }

                Page poppedPage;
                IsChangingPages = true;
                try
                {
                    poppedPage = await mainPage.Navigation.PopModalAsync(true);
                }
                finally
                {
                    IsChangingPages = false;
                }

                OnModalPagePopped(poppedPage, mainPage);
                return new NavigationResult { Success = true };
            }
            catch (Exception exception)
            {
                Debug.WriteLine($"Going back failed: {exception}");
                return new NavigationResult { Exception = exception };
            }
        }

        /// <summary>
        /// The callbacks after a modal page was popped: from the popped page to the page now on
        /// top, then the popped page is destroyed.
        /// </summary>
        internal static void OnModalPagePopped(Page poppedPage, Page mainPage)
        {
            var parameters = new NavigationParameters();
            var currentPage = mainPage?.Navigation.ModalStack.LastOrDefault(x => x != poppedPage) ?? mainPage;

            OnNavigatedFrom(poppedPage, parameters);
            if (currentPage != null)
            {
                OnNavigatedTo(currentPage, parameters);
            }

            Destroy(poppedPage);
        }

        private static string GetPageName(string name)
        {
            var path = name.Contains("://") ? new Uri(name).AbsolutePath : name;
            var pageName = path.Trim('/');
            if (pageName.Length == 0 || pageName.Contains("/") || pageName.Contains("?"))
            {
                throw new NotSupportedException($"Only a single page name is supported, not '{name}'.");
            }

            return pageName;
        }

        private Page CreatePage(string pageName)
        {
            var page = (Page)_container.Resolve(typeof(object), pageName);
            ViewModelLocationProvider.AutoWireViewModelChanged(page, (view, viewModel) => ((BindableObject)view).BindingContext = viewModel);
            _pageBehaviorFactory.ApplyPageBehaviors(page);
            return page;
        }

        private async Task PushPageAsync(Page page, INavigationParameters parameters)
        {
            var mainPage = _applicationProvider.MainPage;
            if (mainPage == null)
            {
                _applicationProvider.MainPage = page;
                OnNavigatedTo(page, parameters);
                return;
            }

            var fromPage = mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage;
            await mainPage.Navigation.PushModalAsync(page, true);
            OnNavigatedFrom(fromPage, parameters);
            OnNavigatedTo(page, parameters);
        }

        /// <summary>
        /// The old pages are destroyed only after the new page got OnNavigatedTo, topmost first and
        /// the old main page last.
        /// </summary>
        private void ReplaceMainPage(Page page, INavigationParameters parameters)
        {
            var oldMainPage = _applicationProvider.MainPage;
            var oldModalPages = oldMainPage?.Navigation.ModalStack.ToList();
            var fromPage = oldModalPages?.LastOrDefault() ?? oldMainPage;

            IsChangingPages = true;
            try
            {
                // The modal stack belongs to the application, not to its main page: the old pages
                // leave it before the new main page is set.
                foreach (var _ in oldModalPages ?? Enumerable.Empty<Page>())
                {
                    oldMainPage.Navigation.PopModalAsync(false);
                }
                _applicationProvider.MainPage = page;
            }
            finally
            {
                IsChangingPages = false;
            }

            if (fromPage != null)
            {
                OnNavigatedFrom(fromPage, parameters);
            }

            OnNavigatedTo(page, parameters);

            if (oldMainPage == null)
            {
                return;
            }

            foreach (var oldPage in Enumerable.Reverse(oldModalPages))
            {
                Destroy(oldPage);
            }

            Destroy(oldMainPage);
        }

        private static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            (page as INavigationAware)?.OnNavigatedFrom(parameters);
            if (page.BindingContext is INavigationAware viewModel && !ReferenceEquals(viewModel, page))
            {
                viewModel.OnNavigatedFrom(parameters);
            }
        }

        private static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            (page as INavigationAware)?.OnNavigatedTo(parameters);
            if (page.BindingContext is INavigationAware viewModel && !ReferenceEquals(viewModel, page))
            {
                viewModel.OnNavigatedTo(parameters);
            }
        }

        private static void Destroy(Page page)
        {
            (page as IDestructible)?.Destroy();
            if (page.BindingContext is IDestructible viewModel && !ReferenceEquals(viewModel, page))
            {
                viewModel.Destroy();
            }

            page.Behaviors.Clear();
            page.BindingContext = null;
        }
    }
}
