using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SuccessNotification : ContentView, INotificationView
    {
		/// <summary>
		/// Banner whose text and tap actions are pushed straight into named child controls by
		/// property-changed callbacks, so each property is write-only and has no getter.
		/// </summary>
		public SuccessNotification()
		{
			InitializeComponent();
		}

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SuccessNotification), propertyChanged: TitlePropertyChanged);
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var successNotification = (SuccessNotification)bindable;
            successNotification.TitleLabel.Text = (string)newValue;
        }
        /// <summary>
        /// Write-only; the label is updated only when the value changes, so setting the same title
        /// twice does nothing.
        /// </summary>
        public string Title
        {
            set { SetValue(TitleProperty, value); }
        }

        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(SuccessNotification), propertyChanged: DescriptionPropertyChanged);
        private static void DescriptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var successNotification = (SuccessNotification)bindable;
            successNotification.DescriptionLabel.Text = (string)newValue;
        }
        public string Description
        {
            set { SetValue(DescriptionProperty, value); }
        }

        public static readonly BindableProperty NotificationTappedCommandProperty = BindableProperty.Create(nameof(NotificationTappedCommand), typeof(ICommand), typeof(SuccessNotification), propertyChanged: NotificationTappedCommandPropertyChanged);
        /// <summary>
        /// Swaps the whole-banner tap handler: every recognizer on the grid is removed first so a
        /// rebinding never leaves two commands firing on one tap.
        /// </summary>
        private static void NotificationTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var successNotification = (SuccessNotification)bindable;

            var command = (ICommand)newValue;
            // Copied to a list because removing from the live collection while enumerating it
            // would throw.
            var gestureRecognizers = successNotification.gridMain.GestureRecognizers.ToList();
            foreach (var gestureRecognizer in gestureRecognizers)
            {
                successNotification.gridMain.GestureRecognizers.Remove(gestureRecognizer);
            }
            
            // A null command still adds a recognizer, and it simply does nothing when tapped.
            var tapGestureRecognizer = new TapGestureRecognizer { Command = command };
            successNotification.gridMain.GestureRecognizers.Add(tapGestureRecognizer);
        }
        public ICommand NotificationTappedCommand
        {
            set { SetValue(NotificationTappedCommandProperty, value); }
        }

        public static readonly BindableProperty CloseTappedCommandProperty = BindableProperty.Create(nameof(CloseTappedCommand), typeof(ICommand), typeof(SuccessNotification), propertyChanged: CloseTappedCommandPropertyChanged);
        /// <summary>
        /// Same swap as the banner tap, but on the close image only; a tap on the image may also
        /// reach the grid's recognizer depending on the platform's hit testing.
        /// </summary>
        private static void CloseTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var successNotification = (SuccessNotification)bindable;

            var command = (ICommand)newValue;
            var gestureRecognizers = successNotification.SuccessCloseImage.GestureRecognizers.ToList();
            foreach (var gestureRecognizer in gestureRecognizers)
            {
                successNotification.SuccessCloseImage.GestureRecognizers.Remove(gestureRecognizer);
            }

            var tapGestureRecognizer = new TapGestureRecognizer { Command = command };
            successNotification.SuccessCloseImage.GestureRecognizers.Add(tapGestureRecognizer);
        }
        public ICommand CloseTappedCommand
        {
            set { SetValue(CloseTappedCommandProperty, value); }
        }
	}
}
