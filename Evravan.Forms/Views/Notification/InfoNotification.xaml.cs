/*
 * Lets a notification view take a title, a description and two tap commands as bindable
 * properties. Each property has a change callback that copies the new value straight onto a named
 * element from the XAML layout: TitleLabel, DescriptionLabel, TappedNotification or TappedClose.
 * The properties and their elements are not otherwise linked, so a value reaches the screen only
 * through these callbacks. Every callback depends on InitializeComponent having already created
 * those elements.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Evravan.Forms.Views.Notification
{
    public partial class InfoNotification : ContentView, INotificationView
    {
        /// <summary>
        /// Defaults to null and binds one way, so changes flow from the binding source into the
        /// view only.
        /// </summary>
        public static readonly BindableProperty TitleProperty
            = BindableProperty.Create(nameof(Title),
                typeof(string),
                typeof(InfoNotification),
                null,
                BindingMode.OneWay, null, TitlePropertyChanged);

        /// <summary>
        /// Bindable-property callbacks fire only when the stored value changes, so if Title is
        /// never set, TitleLabel keeps whatever text the XAML gives it.
        /// </summary>
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (InfoNotification)bindable;
            // A null Title casts cleanly to a null string and clears the label's text.
            view.TitleLabel.Text = (string)newValue;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly BindableProperty DescriptionProperty
        = BindableProperty.Create(nameof(Description),
            typeof(string),
            typeof(InfoNotification),
            null,
            BindingMode.OneWay, null, DescriptionPropertyChanged);

        private static void DescriptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (InfoNotification)bindable;
            view.DescriptionLabel.Text = (string)newValue;
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        /// <summary>
        /// Holds the command run when the notification body is tapped, as opposed to the close
        /// control.
        /// </summary>
        public static readonly BindableProperty NotificationTappedCommandProperty
            = BindableProperty.Create(nameof(NotificationTappedCommand),
                typeof(ICommand),
                typeof(InfoNotification),
                null,
                BindingMode.OneWay, null, NotificationTappedCommandPropertyChanged);

        private static void NotificationTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (InfoNotification)bindable;
            // Each change replaces the previous command on TappedNotification, and setting null
            // removes it.
            view.TappedNotification.Command = (ICommand)newValue;
        }

        public ICommand NotificationTappedCommand
        {
            get => (ICommand)GetValue(NotificationTappedCommandProperty);
            set => SetValue(NotificationTappedCommandProperty, value);
        }

        public static readonly BindableProperty CloseTappedCommandProperty
            = BindableProperty.Create(nameof(CloseTappedCommand),
                typeof(ICommand),
                typeof(InfoNotification),
                null,
                BindingMode.OneWay, null, CloseTappedCommandPropertyChanged);

        private static void CloseTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (InfoNotification)bindable;
            // Follows the same pattern for the close control, replacing any earlier command.
            view.TappedClose.Command = (ICommand)newValue;
        }

        public ICommand CloseTappedCommand
        {
            get => (ICommand)GetValue(CloseTappedCommandProperty);
            set => SetValue(CloseTappedCommandProperty, value);
        }

        public InfoNotification()
        {
            // Creates the named elements that the property callbacks write to, so it must run
            // before any callback fires.
            InitializeComponent();
        }
    }
}
