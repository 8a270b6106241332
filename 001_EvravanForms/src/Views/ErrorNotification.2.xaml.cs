using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    [Xamarin.Forms.Xaml.XamlFilePath("Views/Notification/ErrorNotification.xaml")]
    public partial class ErrorNotification : Xamarin.Forms.ContentView, Evravan.Forms.Views.INotificationView
    {

        public ErrorNotification()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every change callback here is static and reaches the instance through the bindable
        /// argument.
        /// </summary>
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public string Title
        {
            set
            {
            }
        }

        private static void DescriptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

        }

        /// <summary>
        /// Detail text shown under the title.
        /// </summary>
        public string Description
        {
            set
            {
            }
        }

        private static void NotificationTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Runs when the body of the notice is tapped. Closing it uses the separate
        /// CloseTappedCommand.
        /// </summary>
        public System.Windows.Input.ICommand NotificationTappedCommand
        {
            set
            {
            }
        }

        private static void CloseTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Runs when the close control is tapped, kept apart so closing does not trigger the body
        /// action.
        /// </summary>
        public System.Windows.Input.ICommand CloseTappedCommand
        {

            set
            {
            }
        }
    }
}
