/*
 * Wires two commands, cancel and OK, to tap handling on platform-specific controls of this popup.
 * Setting either bindable property runs its change callback. On iOS the callback removes every
 * gesture recognizer from the matching view and attaches one tap recognizer carrying the command.
 * On Android it assigns the command straight to the matching control's Command. Other platforms
 * get no wiring, and InitializeComponent must run first so the named controls exist.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupDeleteView : PopupContainer
    {
        public PopupDeleteView()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty OnClickCancelProperty = BindableProperty.Create(nameof(OnClickCancel), typeof(ICommand), typeof(PopupDeleteView), propertyChanged: OnClickCancelPropertyChanged);
        private static void OnClickCancelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupDeleteView = bindable as PopupDeleteView;
            var command = (ICommand)newValue;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // ToList takes a copy because removing from the live collection while
                    // enumerating it would throw; clearing first means repeated sets leave one
                    // recognizer instead of a growing pile.
                    var gestureRecognizers = popupDeleteView.cancelIOS.GestureRecognizers.ToList();
                    foreach (var temp in gestureRecognizers)
                    {
                        popupDeleteView.cancelIOS.GestureRecognizers.Remove(temp);
                    }

                    var tapGestureRecognizer = new TapGestureRecognizer { Command = command };
                    popupDeleteView.cancelIOS.GestureRecognizers.Add(tapGestureRecognizer);
                    break;
                case Device.Android:
                    popupDeleteView.cancelAndroid.Command = command;
                    break;
            }
        }
        /// <summary>
        /// Write-only: with no getter, the value is read back only through GetValue on
        /// OnClickCancelProperty.
        /// </summary>
        public ICommand OnClickCancel
        {
            set { SetValue(OnClickCancelProperty, value); }
        }

        public static readonly BindableProperty OnClickOKProperty = BindableProperty.Create(nameof(OnClickOK), typeof(ICommand), typeof(PopupDeleteView), propertyChanged: OnClickOKPropertyChanged);

        /// <summary>
        /// Same scheme as the cancel callback, applied to deleteIOS and deleteAndroid instead.
        /// </summary>
        private static void OnClickOKPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupDeleteView = bindable as PopupDeleteView;
            var command = (ICommand)newValue;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    var gestureRecognizers = popupDeleteView.deleteIOS.GestureRecognizers.ToList();
                    foreach (var temp in gestureRecognizers)
                    {
                        popupDeleteView.deleteIOS.GestureRecognizers.Remove(temp);
                    }

                    var tapGestureRecognizer = new TapGestureRecognizer { Command = command };
                    popupDeleteView.deleteIOS.GestureRecognizers.Add(tapGestureRecognizer);
                    break;
                case Device.Android:
                    popupDeleteView.deleteAndroid.Command = command;
                    break;

            }
        }
        /// <summary>
        /// Write-only like OnClickCancel; bindings reach it through OnClickOKProperty.
        /// </summary>
        public ICommand OnClickOK
        {
            set { SetValue(OnClickOKProperty, value); }
        }
    }
}
