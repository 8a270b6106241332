/*
 * Holds a navigation entry with a second title, an app version string and two commands, extending
 * the base navigation item and storing each value through the inherited SetProperty.
 */
using System.Windows.Input;

namespace Evravan.Forms.ViewModels.Models
{
    public class MultilinkNavigationItemModel : BaseNavigationItemModel
    {
        #region --- Public methods ---

        private string _title2;
        public string Title2
        {
            get => _title2;
            set { SetProperty(ref _title2, value); }
        }

        private string _appVersion;
        public string AppVersion
        {
            get => _appVersion;
            set { SetProperty(ref _appVersion, value); }
        }

        private ICommand _command;
        public ICommand Command
        {
            get => _command;
            set { SetProperty(ref _command, value); }
        }

        /// <summary>
        /// Command2 is stored apart from Command, so a single entry can hold two independent
        /// actions.
        /// </summary>
        private ICommand _command2;
        public ICommand Command2
        {
            get => _command2;
            set { SetProperty(ref _command2, value); }
        }

        #endregion
    }
}
