/*
 * Confirmation popup that exposes two bindable commands, Cancel and OK, and hands each one to its
 * button. Setting either property runs a static change callback, which casts the bindable back to
 * this view and assigns the new command to the matching button, so a bound command reaches the
 * button without any handler here. The buttons are created by InitializeComponent, so they exist
 * before any callback touches them.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    public partial class PopupDeleteView : PopupContainer
    {
        #region - Statement -

        /// <summary>
        /// The null default means the button keeps no command until one is set.
        /// </summary>
        public readonly static BindableProperty OnClickCancelProperty =
          BindableProperty.Create(nameof(OnClickCancel), typeof(ICommand), typeof(PopupDeleteView), null, BindingMode.OneWay, propertyChanged: OnClickCancelPropertyChanged);

        public readonly static BindableProperty OnClickOKProperty =
           BindableProperty.Create(nameof(OnClickOK), typeof(ICommand), typeof(PopupDeleteView), null, BindingMode.OneWay, propertyChanged: OnClickOKPropertyChanged);

        #endregion

        #region -- Public properties --

        public ICommand OnClickCancel
        {
            get { return (ICommand)GetValue(OnClickCancelProperty); }
            set { SetValue(OnClickCancelProperty, value); }
        }

        public ICommand OnClickOK
        {
            get { return (ICommand)GetValue(OnClickOKProperty); }
            set { SetValue(OnClickOKProperty, value); }
        }

        #endregion

        #region ---- Constructor ----

        public PopupDeleteView()
        {
            InitializeComponent();
        }

        #endregion

        #region ---- Private Helpers ----

        private static void OnClickCancelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (PopupDeleteView)bindable;
            // Setting the property back to null clears the button's command.
            view.CancelButton.Command = (ICommand)newValue;
        }

        private static void OnClickOKPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (PopupDeleteView)bindable;
            view.OKButton.Command = (ICommand)newValue;
        }

        #endregion
    }
}
