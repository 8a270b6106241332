/*
 * Creates error, success and info toasts from a title and a description. The error and success
 * kinds also have overloads that take a close command, or a close command plus a tapped command.
 * Info toasts have only the plain form.
 */
using System.Windows.Input;

namespace Evravan.Forms.Services
{
    public interface IToastService
    {    
        IToast CreateError(string title, string description, ICommand closeCommand, ICommand tappedCommand);
        IToast CreateError(string title, string description, ICommand closeCommand);
        IToast CreateError(string title, string description);

        IToast CreateSuccess(string title, string description, ICommand closeCommand, ICommand tappedCommand);
        IToast CreateSuccess(string title, string description, ICommand closeCommand);
        IToast CreateSuccess(string title, string description);

        IToast CreateInfo(string title, string description);
    }
}
