/*
 * Holds one file entry for display binding, with a title, a path and a per-item delete command.
 */
using Prism.Mvvm;
using System.Windows.Input;

namespace Evravan.Forms.ViewModels.Models
{
    public class FileItemViewModel : BindableBase
    {
        private string _title;
        public string Title { get => _title; set => SetProperty(ref _title, value); }

        /// <summary>
        /// Path raises no change notification, unlike Title and DeleteCommand.
        /// </summary>
        public string Path { get; set; }

        private ICommand _deleteCommand;

        public ICommand DeleteCommand { get => _deleteCommand; set => SetProperty(ref _deleteCommand, value); }
    }
}
