/*
 * Holds navigation menu entries. A shared base stores a title and a factory that produces the
 * navigation task, and two subclasses add either a command or an image for the view.
 */
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Evravan.Forms.ViewModels.Models
{
    public class BaseNavigationItemModel : BindableBase
    {
        /// <summary>
        /// This is a delegate rather than a running task, so each invocation can start a fresh
        /// navigation. The model itself never calls it.
        /// </summary>
        private Func<Task> _navigationTask;
        public Func<Task> NavigationTask { get => _navigationTask; set => SetProperty(ref _navigationTask, value); }

        private string _title;
        public string Title { get => _title; set => SetProperty(ref _title, value); }
    }

    /// <summary>
    /// Adds an ICommand that a button view can bind to directly.
    /// </summary>
    public class ButtonNavigationItemModel : BaseNavigationItemModel
    {
        private ICommand _command;
        public ICommand Command { get => _command; set => SetProperty(ref _command, value); }
    }

    /// <summary>
    /// Adds an image for entries shown as pictures.
    /// </summary>
    public class ImageNavigationItemModel : BaseNavigationItemModel
    {
        private ImageSource _image;
        public ImageSource Image { get => _image; set => SetProperty(ref _image, value); }
    }
}
