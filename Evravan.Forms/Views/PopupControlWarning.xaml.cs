/*
 * Shows a warning popup with Cancel and OK buttons, where the OK button is usable only while an
 * accept switch is on. Setting either command property passes the new command straight to its
 * button through a change callback. The constructor turns the switch's Toggled events into an
 * observable subscription, and Dispose releases it after the base cleanup.
 */
using System;
using System.Reactive.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupControlWarning : PopupContainer
    {
        #region Properties

        /// <summary>
        /// A null value assigns null as the Cancel button's command.
        /// </summary>
        public static readonly BindableProperty OnClickCancelProperty = BindableProperty.Create("OnClickCancel", typeof(ICommand), typeof(PopupControlWarning), null, BindingMode.OneWay, null, OnClickCancelPropertyChanged);

        private static void OnClickCancelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popup = (PopupControlWarning)bindable;    
            popup.WarningCancelButton.Command = (ICommand)newValue;
        }

        public ICommand OnClickCancel
        {
            get => (ICommand)GetValue(OnClickCancelProperty);
            set => SetValue(OnClickCancelProperty, value);
        }

        public static readonly BindableProperty OnClickOKProperty = BindableProperty.Create("OnClickOK", typeof(ICommand), typeof(PopupControlWarning), null, BindingMode.OneWay, null, OnClickOKPropertyChanged);

        private static void OnClickOKPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popup = (PopupControlWarning)bindable;    
            popup.WarningOkButton.Command = (ICommand)newValue;
        }

        public ICommand OnClickOK
        {
            get => (ICommand)GetValue(OnClickOKProperty);
            set => SetValue(OnClickOKProperty, value);
        }
        #endregion

        #region Events

        private readonly IDisposable _switchSubscription;

        #endregion

        #region Init

        public PopupControlWarning()
        {
            InitializeComponent();

            // This must follow InitializeComponent, because AcceptSwitch exists only once the XAML
            // is loaded. Each toggle emits the switch's new on or off value.
            _switchSubscription = Observable.FromEventPattern<EventHandler<ToggledEventArgs>, ToggledEventArgs>(x => AcceptSwitch.Toggled += x, x => AcceptSwitch.Toggled -= x)
                                            .Select(x => x.EventArgs.Value)
                                            .Subscribe(isEnabled =>
                                            {
                                                OnClickOK?.CanExecute(isEnabled);
                                                // Turning the switch on enables OK and turning it
                                                // off disables it. Before the first toggle, the
                                                // button's state comes from the XAML.
                                                WarningOkButton.IsEnabled = isEnabled;
                                            });
        }

        #endregion

        #region Motor

        public override void Dispose()
        {
            base.Dispose();
            // Disposing the subscription removes the Toggled handler, so later toggles no longer
            // change the button.
            _switchSubscription?.Dispose();
        }

        #endregion
    }
}
