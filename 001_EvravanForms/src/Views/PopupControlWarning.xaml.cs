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
        /// The bindable name matches the OnClickCancel wrapper, so XAML bindings and
        /// GetValue/SetValue refer to the same slot.
        /// </summary>
        public static readonly BindableProperty CancelProperty = BindableProperty.Create("OnClickCancel", typeof(ICommand), typeof(PopupControlWarning), null, BindingMode.OneWay, null, CancelPropertyChanged);

        private static void CancelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popup = (PopupControlWarning)bindable;    
            // The command only reaches the cancel button through this callback. Setting the
            // property to null clears the button's command.
            popup.WarningCancelButton.Command = (ICommand)newValue;
        }

        public ICommand OnClickCancel
        {
            get => (ICommand)GetValue(CancelProperty);
            set => SetValue(CancelProperty, value);
        }

        public static readonly BindableProperty OkProperty = BindableProperty.Create("OnClickOK", typeof(ICommand), typeof(PopupControlWarning), null, BindingMode.OneWay, null, OkPropertyChanged);

        private static void OkPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popup = (PopupControlWarning)bindable;    
            popup.WarningOkButton.Command = (ICommand)newValue;
        }

        public ICommand OnClickOK
        {
            get => (ICommand)GetValue(OkProperty);
            set => SetValue(OkProperty, value);
        }
        #endregion

        #region Events

        private readonly IDisposable _switchSubscription;

        #endregion

        #region Init

        public PopupControlWarning()
        {
            InitializeComponent();

            // The OK button starts disabled in the XAML, so only turning the switch on enables it.
            // Turning it off disables it again.
            _switchSubscription = Observable.FromEventPattern<EventHandler<ToggledEventArgs>, ToggledEventArgs>(x => AcceptSwitch.Toggled += x, x => AcceptSwitch.Toggled -= x)
                                            .Select(x => x.EventArgs.Value)
                                            .Subscribe(isEnabled =>
                                            {
                                                OnClickOK?.CanExecute(isEnabled);
                                                // This tracks the switch state on every toggle, not
                                                // just the first one.
                                                WarningOkButton.IsEnabled = isEnabled;
                                            });
        }

        #endregion

        #region Motor

        public override void Dispose()
        {
            base.Dispose();
            // Disposing the subscription removes the Toggled handler that was attached to
            // AcceptSwitch when the popup was constructed.
            _switchSubscription?.Dispose();
        }

        #endregion
    }
}
