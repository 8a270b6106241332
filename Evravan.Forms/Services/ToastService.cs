/*
 * Creates error, success and info toasts, each wrapping a new notification view with the given
 * title and description. No toast is shown until the caller calls Show. The overloads differ in
 * the close and tap commands the view receives: the four-argument forms use the caller's commands,
 * the three-argument forms pass no tap command, and the two-argument forms bind close to the
 * toast's own Hide.
 */
using Evravan.Forms.Pages;
using Evravan.Forms.Views;
using Evravan.Forms.Views.Notification;
using System.Reactive.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Evravan.Forms.Services
{
    /// <inheritdoc />
    public class ToastService : IToastService
    {
        #region Fields

        private readonly ICurrentPageService _currentPageService;
        private readonly Prism.Services.IDeviceService _deviceService;

        #endregion

        #region Ctor.

        /// <inheritdoc />
        public ToastService(ICurrentPageService currentPageService, Prism.Services.IDeviceService deviceService)
        {
            _currentPageService = currentPageService;
            _deviceService = deviceService;
        }

        #endregion

        #region Implementation of IToastService

        public IToast CreateError(string title, string description, ICommand closeCommand, ICommand tappedCommand)
        {
            // Each call builds a new Toast and a new view, so separate toasts share only the
            // injected services.
            var toast = new Toast(_deviceService, _currentPageService)
            {
                View = new ErrorNotification
                {
                    Title = title,
                    Description = description,
                    CloseTappedCommand = closeCommand,
                    NotificationTappedCommand = tappedCommand
                }
            };
                
            return toast;
        }

        public IToast CreateError(string title, string description, ICommand closeCommand)
        {
            // Unlike the two-argument form, this uses the caller's close command, which may be
            // null. Closing therefore hides the toast only if that command does so.
            return CreateError(title, description, closeCommand, null);
        }

        public IToast CreateError(string title, string description)
        {
            // The toast is created before its view so that the view's close command can capture
            // toast.Hide.
            var toast = new Toast(_deviceService, _currentPageService);
            toast.View = new ErrorNotification
            {
                Title = title,
                Description = description,
                CloseTappedCommand = new Command(toast.Hide)
            };

            return toast;
        }

        public IToast CreateSuccess(string title, string description, ICommand closeCommand, ICommand tappedCommand)
        {
            var toast = new Toast(_deviceService, _currentPageService)
            {
                View = new SuccessNotification
                {
                    Title = title,
                    Description = description,
                    CloseTappedCommand = closeCommand,
                    NotificationTappedCommand = tappedCommand
                }
            };

            return toast;
        }

        public IToast CreateSuccess(string title, string description, ICommand closeCommand)
        {
            return CreateSuccess(title, description, closeCommand, null);
        }

        public IToast CreateSuccess(string title, string description)
        {
            var toast = new Toast(_deviceService, _currentPageService);
            // Same ordering as the two-argument error form, for a success view.
            toast.View = new SuccessNotification
            {
                Title = title,
                Description = description,
                CloseTappedCommand = new Command(toast.Hide)
            };

            return toast;
        }

        public IToast CreateInfo(string title, string description)
        {
            var toast = new Toast(_deviceService, _currentPageService);
            // Info toasts hide both when closed and when the notification itself is tapped.
            toast.View = new InfoNotification()
            {
                Title = title,
                Description = description,
                CloseTappedCommand = new Command(toast.Hide),
                NotificationTappedCommand = new Command(toast.Hide)
            };

            return toast;
        }

        #endregion
    }
}
