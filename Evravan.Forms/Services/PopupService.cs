/*
 * Shows modal popups on the current page and turns the user's choice into a task result. Each Show
 * method follows the same pattern. It creates a TaskCompletionSource and queues adding the popup
 * on the main thread. It then wires OK, Cancel and click-outside commands that set the result,
 * remove and dispose the popup, and hide the keyboard. The returned task completes only when one
 * of those commands fires. Cancel and click-outside share CancelCommand, which completes with
 * Canceled set.
 */
using Evravan.Forms.Pages;
using Evravan.Forms.Services;
using Evravan.Forms.ViewModels.Models;
using Evravan.Forms.Views;
using Evravan.Forms.Views.Popup;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evravan.Forms.Services
{
    public class PopupService : IPopupService
    {
        private readonly ICurrentPageService _currentPageService;
        private readonly IDeviceService _deviceService;
        private readonly IOSService _osService;
        private readonly ILogger _logger;
        private readonly ILanguageService _languageService;
        private readonly IDriveControlTwin _driveControlTwin;

        public PopupService(ICurrentPageService currentPageService, IDeviceService deviceService, IOSService osService, ILogger logger, ILanguageService languageService, IDriveControlTwin driveControlTwin)
        {
            _currentPageService = currentPageService;
            _deviceService = deviceService;
            _osService = osService;
            _logger = logger;
            _languageService = languageService;
            _driveControlTwin = driveControlTwin;
        }

        /// <summary>
        /// Completes with the popup's entered float on OK, or with Canceled on cancel or an outside
        /// click.
        /// </summary>
        public Task<PopupResult<float>> ShowInput(BasePopupParameterViewModel popupParameterViewModel)
        {
            var taskCompletionSource = new TaskCompletionSource<PopupResult<float>>();
            var popup = new PopupInputViewWithHelpText(popupParameterViewModel);

            // The current page is cast directly, so a page that does not implement IPopupPage
            // throws InvalidCastException before anything is shown.
            var popupPage = (IPopupPage)_currentPageService.Current;
            // Adding is only queued, so the method returns and the commands are assigned before
            // the popup necessarily appears.
            _deviceService.BeginInvokeOnMainThread(() => popupPage.AddPopup(popup));

            // The result is set before the popup is removed, so awaiting code resumes with the
            // value already available.
            popup.OnClickOK = new DelegateCommand(() =>
            {
                taskCompletionSource.SetResult(new PopupResult<float> { Result = popup.Result });
                popupPage.RemovePopup(popup);
                popup.Dispose();
                HideKeyboard();
            });

            // Cancel and an outside click behave identically: both complete the task as canceled.
            popup.OnClickCancel = new DelegateCommand(() => CancelCommand<float>(taskCompletionSource, popupPage, popup));
            popup.OnClickOutside = new DelegateCommand(() => CancelCommand<float>(taskCompletionSource, popupPage, popup));

            return taskCompletionSource.Task;
        }

        public Task<PopupResult<bool>> ShowControlWarning()
        {
            var taskCompletionSource = new TaskCompletionSource<PopupResult<bool>>();
            var popup = new PopupControlWarning();

            var popupPage = (IPopupPage)_currentPageService.Current;
            _deviceService.BeginInvokeOnMainThread(() => popupPage.AddPopup(popup));

            popup.OnClickOK = new Command(() =>
            {
                taskCompletionSource.SetResult(new PopupResult<bool> { Result = true });
                popupPage.RemovePopup(popup);
                popup.Dispose();
                HideKeyboard();
            }, () => false);

            popup.OnClickCancel = new DelegateCommand(() => CancelCommand<bool>(taskCompletionSource, popupPage, popup));
            popup.OnClickOutside = new DelegateCommand(() => CancelCommand<bool>(taskCompletionSource, popupPage, popup));

            return taskCompletionSource.Task;
        }

        public Task<PopupResult<bool>> ShowSelfComissioning()
        {
            var taskCompletionSource = new TaskCompletionSource<PopupResult<bool>>();
            var popup = new PopupSelfComissioning();

            var popupPage = (IPopupPage)_currentPageService.Current;
            _deviceService.BeginInvokeOnMainThread(() => popupPage.AddPopup(popup));

            // Unlike the other OK handlers, this one does not hide the keyboard.
            popup.OnClickOK = new Command(() =>
            {
                taskCompletionSource.SetResult(new PopupResult<bool> { Result = true });
                popupPage.RemovePopup(popup);
                popup.Dispose();
            });

            popup.OnClickCancel = new DelegateCommand(() => CancelCommand<bool>(taskCompletionSource, popupPage, popup));
            popup.OnClickOutside = new DelegateCommand(() => CancelCommand<bool>(taskCompletionSource, popupPage, popup));

            return taskCompletionSource.Task;
        }
        /// <summary>
        /// The popup starts with the given file name and ending; OK returns the popup's Result
        /// string as entered.
        /// </summary>
        public Task<PopupResult<string>> ShowFileNameInput(string filename, string fileending)
        {
            var taskCompletionSource = new TaskCompletionSource<PopupResult<string>>();
            var popup = new PopupInputView(filename, fileending)
            {
                Title = _languageService.GetUI("Popup_Title_NameRecord"),
            };

            var popupPage = (IPopupPage)_currentPageService.Current;
            _deviceService.BeginInvokeOnMainThread(() => popupPage.AddPopup(popup));

            popup.OnClickOK = new DelegateCommand(() =>
            {
                taskCompletionSource.SetResult(new PopupResult<string> { Result = popup.Result });
                popupPage.RemovePopup(popup);
                popup.Dispose();
                HideKeyboard();
            });

            popup.OnClickCancel = new DelegateCommand(() => CancelCommand<string>(taskCompletionSource, popupPage, popup));
            popup.OnClickOutside = new DelegateCommand(() => CancelCommand<string>(taskCompletionSource, popupPage, popup));

            return taskCompletionSource.Task;
        }
        public Task<PopupResult<bool>> ShowDeleteFileWarning()
        {
            var taskCompletionSource = new TaskCompletionSource<PopupResult<bool>>();
            var popup = new PopupDeleteView();

            var popupPage = (IPopupPage)_currentPageService.Current;
            _deviceService.BeginInvokeOnMainThread(() => popupPage.AddPopup(popup));

            popup.OnClickOK = new DelegateCommand(() =>
            {
                taskCompletionSource.SetResult(new PopupResult<bool> { Result = true });
                popupPage.RemovePopup(popup);
                popup.Dispose();
                HideKeyboard();
            });

            popup.OnClickCancel = new DelegateCommand(() => CancelCommand<bool>(taskCompletionSource, popupPage, popup));
            popup.OnClickOutside = new DelegateCommand(() => CancelCommand<bool>(taskCompletionSource, popupPage, popup));

            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Completes with true only when the entry equals the given password, or as canceled; a
        /// wrong entry never completes the task.
        /// </summary>
        public Task<PopupResult<bool>> ShowPassword(string password)
        {
            var taskCompletionSource = new TaskCompletionSource<PopupResult<bool>>();
            var popup = new PopupPasswordView();

            var popupPage = (IPopupPage)_currentPageService.Current;
            _deviceService.BeginInvokeOnMainThread(() => popupPage.AddPopup(popup));

            popup.OnClickOK = new DelegateCommand(() =>
            {
                // On a mismatch the popup stays open, and only one of the two error labels is
                // shown.
                if (popup.Result != password)
                {
                    // This specific entry shows the second error label; any other wrong entry
                    // shows the first.
                    if (popup.Result == "1337")
                    {
                        popup.IsErrorVisible2 = true;
                        popup.IsErrorVisible = false;
                    }
                    else
                    {
                        popup.IsErrorVisible2 = false;
                        popup.IsErrorVisible = true;
                    }
                }
                else
                {
                    taskCompletionSource.SetResult(new PopupResult<bool> { Result = true });
                    popupPage.RemovePopup(popup);
                    popup.Dispose();
                    HideKeyboard();
                }
            });
            popup.OnClickCancel = new DelegateCommand(() => CancelCommand<bool>(taskCompletionSource, popupPage, popup));
            popup.OnClickOutside = new DelegateCommand(() => CancelCommand<bool>(taskCompletionSource, popupPage, popup));

            return taskCompletionSource.Task;
        }
        /// <summary>
        /// Completes with Canceled true and Result left at the default for T, then tears the popup
        /// down the same way as OK.
        /// </summary>
        private void CancelCommand<T>(TaskCompletionSource<PopupResult<T>> taskCompletionSource, IPopupPage popupPage, PopupContainer popup)
        {
            taskCompletionSource.SetResult(new PopupResult<T> { Canceled = true });
            popupPage.RemovePopup(popup);
            popup.Dispose();
            HideKeyboard();
        }

        /// <summary>
        /// Keyboard failures are only logged, so closing a popup never fails because of them.
        /// </summary>
        private void HideKeyboard()
        {
            try
            {
                _osService.HideKeyboard();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Can't hide keyboard!");
            }
        }
    }
}

namespace Evravan.Forms
{
    /// <summary>
    /// When Canceled is true, Result holds default(T) and should not be read as a user choice.
    /// </summary>
    public class PopupResult<T>
    {
        public bool Canceled { get; set; }
        public T Result { get; set; }
    }
}
