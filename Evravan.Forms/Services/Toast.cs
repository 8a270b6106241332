/*
 * Wraps one notification view and adds it to, or removes it from, the page that was current when
 * Show ran. Both actions are dispatched onto the main thread, so IsShowing changes only when the
 * dispatched action runs.
 */
using Evravan.Forms.Pages;
using Evravan.Forms.Views;
using System.Reactive.Linq;

namespace Evravan.Forms.Services
{
    /// <inheritdoc />
    public class Toast : IToast
    {
        #region Fields

        private readonly Prism.Services.IDeviceService _deviceService;
        private readonly ICurrentPageService _currentPageService;
        private IToastPage _page;

        #endregion

        #region Properties

        /// <inheritdoc />
        public INotificationView View { get; set; }

        #endregion

        #region Ctor.

        /// <inheritdoc />
        public Toast(Prism.Services.IDeviceService deviceService, ICurrentPageService currentPageService)
        {
            _deviceService = deviceService;
            _currentPageService = currentPageService;
        }

        #endregion

        #region Implementation of IToast

        public void Show()
        {
            _deviceService.BeginInvokeOnMainThread(() =>
            {
                // The current page must implement IToastPage, or the cast throws. It is stored so
                // that Hide removes the view from this same page even after navigation.
                _page = (IToastPage)_currentPageService.Current;
                _page.AddToast((Xamarin.Forms.View)View);
                IsShowing = true;
            });
        }

        public void Hide()
        {
            _deviceService.BeginInvokeOnMainThread(() =>
            {
                // Before any Show, _page is null and only IsShowing is cleared.
                _page?.RemoveToast((Xamarin.Forms.View)View);
                IsShowing = false;
            });
        }

        public string Title {
            // These forward to View, so View must be set first.
            get => View.Title;
            set => View.Title = value;
        }

        public string Description
        {
            get => View.Description;
            set => View.Description = value;
        }

        public bool IsShowing { get; private set; }

        #endregion
    }
}
