/*
 * Shows a password prompt in a popup and hands the typed text out through Result. Four bindable
 * properties let a binding source supply the OK and Cancel commands and switch two separate error
 * labels on or off. Each property's change callback copies the new value onto the matching child
 * control. The bindable store and the child controls stay in step only through those callbacks.
 */
using System;
using Prism.Events;
using Xamarin.Forms;

namespace Evravan.Forms.Views.Popup
{
    public partial class PopupPasswordView : PopupContainer
    {
        /// <summary>
        /// Registered with TwoWay mode and a null default; the callback runs only when the value
        /// actually changes, so the null default is never pushed to CancelButton.
        /// </summary>
        public static readonly BindableProperty OnClickCancelProperty = BindableProperty.Create(
            "OnClickCancel",
            typeof(System.Windows.Input.ICommand),
            typeof(PopupPasswordView),
            null, BindingMode.TwoWay, null,
            OnClickCancelPropertyChanged);

        public static readonly BindableProperty OnClickOKProperty = BindableProperty.Create(
            "OnClickOK",
            typeof(System.Windows.Input.ICommand),
            typeof(PopupPasswordView),
            null, BindingMode.TwoWay, null,
            OnClickOKPropertyChanged);

        /// <summary>
        /// With a default of false, the callback runs only once the value changes, so
        /// InvalidValueLabel keeps its markup visibility until the first switch to true.
        /// </summary>
        public static readonly BindableProperty IsErrorVisibleProperty = BindableProperty.Create(
            "IsErrorVisible",
            typeof(bool),
            typeof(PopupPasswordView),
            false, BindingMode.TwoWay, null,
            IsErrorVisiblePropertyChanged);

        public static readonly BindableProperty IsErrorVisible2Property = BindableProperty.Create(
            "IsErrorVisible2",
            typeof(bool),
            typeof(PopupPasswordView),
            false, BindingMode.TwoWay, null,
            IsErrorVisible2PropertyChanged);

        public PopupPasswordView()
        {
            // Builds the named child controls that every change callback writes to.
            InitializeComponent();
        }

        /// <summary>
        /// Reads the entry text on each call, so it reflects what is typed at that moment rather
        /// than a stored copy.
        /// </summary>
        public string Result
        {
            get { return PopupEntry.Text; }
        }

        private static void OnClickCancelPropertyChanged(BindableObject bindable, Object oldValue, Object newValue)
        {
            PopupPasswordView control = (PopupPasswordView) bindable;
            // A null new value clears the button's command.
            control.CancelButton.Command = (System.Windows.Input.ICommand) newValue;
        }

        public System.Windows.Input.ICommand OnClickCancel
        {
            get { return (System.Windows.Input.ICommand) GetValue(OnClickCancelProperty); }
            set { SetValue(OnClickCancelProperty, value); }
        }

        private static void OnClickOKPropertyChanged(BindableObject bindable, Object oldValue, Object newValue)
        {
            PopupPasswordView control = (PopupPasswordView) bindable;
            // Same forwarding as for cancel, aimed at the OK button.
            control.OKButton.Command = (System.Windows.Input.ICommand) newValue;
        }

        public System.Windows.Input.ICommand OnClickOK
        {
            get { return (System.Windows.Input.ICommand) GetValue(OnClickOKProperty); }
            set { SetValue(OnClickOKProperty, value); }
        }
        
        private static void IsErrorVisiblePropertyChanged(BindableObject bindable, Object oldValue, Object newValue)
        {
            PopupPasswordView control = (PopupPasswordView) bindable;
            control.InvalidValueLabel.IsVisible = (bool) newValue;
        }

        public bool IsErrorVisible
        {
            get { return (bool)GetValue(IsErrorVisibleProperty); }
            set { SetValue(IsErrorVisibleProperty, value); }
        }
        
        private static void IsErrorVisible2PropertyChanged(BindableObject bindable, Object oldValue, Object newValue)
        {
            PopupPasswordView control = (PopupPasswordView) bindable;
            // Drives the second error label independently of IsErrorVisible, so both messages can
            // be shown at once.
            control.InvalidValueLabel2.IsVisible = (bool) newValue;
        }

        public bool IsErrorVisible2
        {
            get { return (bool)GetValue(IsErrorVisible2Property); }
            set { SetValue(IsErrorVisible2Property, value); }
        }
    }
}
