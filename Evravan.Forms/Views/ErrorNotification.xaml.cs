/*
 * Shows an error notification whose title, description and two tap actions can be set by data
 * binding. Each bindable property registers a change callback that copies the new value straight
 * onto a named element from the XAML: two labels and two tap recognizers. The callbacks read those
 * elements, so they depend on InitializeComponent having run in the constructor first. Nothing is
 * cached in fields; the bindable properties are the only state.
 */
using Evravan.Forms.Styles;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    public partial class ErrorNotification : ContentView, INotificationView
    {
        /// <summary>
        /// Defaults are null and the callback runs only when a value actually changes, so a view
        /// never given a title keeps whatever text the XAML label starts with.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ErrorNotification), null, BindingMode.OneWay, null, TitlePropertyChanged);
        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(ErrorNotification), null, BindingMode.OneWay, null, DescriptionPropertyChanged);
        public static readonly BindableProperty NotificationTappedCommandProperty = BindableProperty.Create(nameof(NotificationTappedCommand), typeof(ICommand), typeof(ErrorNotification), null, BindingMode.OneWay, null, NotificationTappedCommandPropertyChanged);
        public static readonly BindableProperty CloseTappedCommandProperty = BindableProperty.Create(nameof(CloseTappedCommand), typeof(ICommand), typeof(ErrorNotification), null, BindingMode.OneWay, null, CloseTappedCommandPropertyChanged);
        public ErrorNotification()
        {
            // Creates TitleLabel, DescriptionLabel, TappedNotification and TappedClose, which
            // every change callback below dereferences.
            InitializeComponent();
        }
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast holds because the property was registered with ErrorNotification as its
            // declaring type.
            var notification = (ErrorNotification)bindable;
            notification.TitleLabel.Text = (string)newValue;
        }
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        private static void DescriptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var notification = (ErrorNotification)bindable;
            notification.DescriptionLabel.Text = (string)newValue;
        }
        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }
        private static void NotificationTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var notification = (ErrorNotification)bindable;
            // Binding null here clears the command, so taps on the notification then do nothing.
            notification.TappedNotification.Command = (ICommand)newValue;
        }
        public ICommand NotificationTappedCommand
        {
            get => (ICommand)GetValue(NotificationTappedCommandProperty);
            set => SetValue(NotificationTappedCommandProperty, value);
        }
        private static void CloseTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var notification = (ErrorNotification)bindable;
            // The close tap uses its own recognizer, so it can run a different command from a tap
            // on the notification body.
            notification.TappedClose.Command = (ICommand)newValue;
        }
        public ICommand CloseTappedCommand
        {
            get => (ICommand)GetValue(CloseTappedCommandProperty);
            set => SetValue(CloseTappedCommandProperty, value);
        }
    }
}
