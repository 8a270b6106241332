using System;
using System.Windows.Input;
using System.ComponentModel;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupControlWarning : PopupContainer
    {
        /// <summary>
        /// Kept so Dispose can unsubscribe exactly the delegates that were attached.
        /// </summary>
        private EventHandler<ToggledEventArgs> _checkboxCancel;
        private EventHandler<ToggledEventArgs> _checkboxOK;

        public PopupControlWarning()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty CancelProperty = BindableProperty.Create(nameof(OnClickCancel), typeof(ICommand), typeof(PopupControlWarning), propertyChanged: CancelPropertyChanged);
        /// <summary>
        /// The bound command is never executed; the toggle publishes a cancel event through the
        /// app's Prism event aggregator instead.
        /// </summary>
        private static void CancelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupControlWarning = bindable as PopupControlWarning;

            if (newValue is ICommand)
            {
                // Cancel and OK switches act as a mutually exclusive pair: switching one clears
                // the other and sets whether OK is enabled.
                EventHandler<ToggledEventArgs> cancelEvent = (sender, e) =>
                {
                    ((PrismApplicationBase)Application.Current).Container.Resolve<IEventAggregator>().GetEvent<PopupControlWarning_CancelEventArgs>().Publish(new ListBoxEventData());

                    // Setting IsToggled raises OK's Toggled, which publishes the OK event and
                    // enables OK again before the next line disables it.
                    popupControlWarning.checkBoxOK.IsToggled = false;
                    popupControlWarning.SetOKEnable(false);
                };
                // A later binding adds another handler, and only the last one is remembered, so
                // earlier ones survive Dispose.
                popupControlWarning.SetCancelHandler(cancelEvent);
            }
        }

        public ICommand OnClickCancel
        {
            set { SetValue(CancelProperty, value); }
        }

        public static readonly BindableProperty OkProperty = BindableProperty.Create(nameof(OnClickOK), typeof(ICommand), typeof(PopupControlWarning), propertyChanged: OkPropertyChanged);
        private static void OkPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupControlWarning = bindable as PopupControlWarning;

            if (newValue is ICommand)
            {
                // Fires on any change of the OK switch, including being switched off, and always
                // publishes OK and enables the label.
                EventHandler<ToggledEventArgs> ok = (sender, e) =>
                {
                    ((PrismApplicationBase)Application.Current).Container.Resolve<IEventAggregator>().GetEvent<PopupControlWarning_OKEventArgs>().Publish(new ListBoxEventData());

                    popupControlWarning.checkBoxCancel.IsToggled = false;
                    popupControlWarning.SetOKEnable(true);
                };
                popupControlWarning.SetOKHandler(ok);
            }
        }

        public ICommand OnClickOK
        {
            set { SetValue(OkProperty, value); }
        }

        /// <summary>
        /// Detaches the switch handlers; a handler that was never set is null, and removing null is
        /// harmless.
        /// </summary>
        public override void Dispose()
        {
            checkBoxCancel.Toggled -= _checkboxCancel;
            checkBoxOK.Toggled -= _checkboxOK;
            base.Dispose();
        }

        private void SetCancelHandler(EventHandler<ToggledEventArgs> handler)
        {
            _checkboxCancel = handler;
            checkBoxCancel.Toggled += handler;
        }

        private void SetOKHandler(EventHandler<ToggledEventArgs> handler)
        {
            checkBoxOK.Toggled += handler;
            _checkboxOK = handler;
        }

        private void SetOKEnable(bool isEnabled)
        {
            this.okLabel.IsEnabled = isEnabled;
        }
    }
}
