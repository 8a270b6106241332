/*
 * Shows a tappable cell with a title label and a value label, exposing both texts and a tap
 * command as bindable properties, and greys itself out when CanEdit is false. Each
 * property-changed callback writes straight to the named XAML elements, so InitializeComponent
 * must have run before any property is set. The tap command is kept in _tapCommand so that
 * toggling CanEdit can detach it from ItemTapped and attach it again later.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evravan.Forms.Styles;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupParameterViewForCell : ContentView
    {
        #region Fields
        /// <summary>
        /// Holds the last bound command even while CanEdit is false, so CanEditPropertyChanged can
        /// reattach it when editing is turned back on.
        /// </summary>
        ICommand _tapCommand;
        #endregion

        #region BindableProperty
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            "Title", typeof(string), typeof(PopupParameterViewForCell), null, BindingMode.OneWay, null, TitlePropertyChanged);

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            "Value", typeof(string), typeof(PopupParameterViewForCell), null, BindingMode.OneWay, null, ValuePropertyChanged);

        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(
            "ItemTappedCommand", typeof(ICommand), typeof(PopupParameterViewForCell), null, BindingMode.OneWay, null, ItemTappedCommandPropertyChanged);

        /// <summary>
        /// Defaults to true, so a new cell is editable; the default value does not raise
        /// CanEditPropertyChanged, so the initial colours come from the XAML.
        /// </summary>
        public static readonly BindableProperty CanEditProperty = BindableProperty.Create(
            "CanEdit", typeof(bool), typeof(PopupParameterViewForCell), true, BindingMode.OneWay, null, CanEditPropertyChanged);

        static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupParameterView = (PopupParameterViewForCell)bindable;

            popupParameterView.TitleLabel.Text = (string)newValue;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupParameterView = (PopupParameterViewForCell)bindable;

            popupParameterView.ValueLabel.Text = (string)newValue;
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        static void ItemTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupParameterView = (PopupParameterViewForCell)bindable;

            var commmand = (ICommand)newValue;

            popupParameterView._tapCommand = commmand;

            // While CanEdit is false the command is only stored, not attached, so taps on a
            // read-only cell do nothing until CanEdit becomes true.
            if (popupParameterView.CanEdit)
                popupParameterView.ItemTapped.Command = commmand;
        }

        public ICommand ItemTappedCommand 
        {
            get { return (ICommand)GetValue(ItemTappedCommandProperty); }
            set { SetValue(ItemTappedCommandProperty, value); }
        }

        static void CanEditPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupParameterView = (PopupParameterViewForCell)bindable;

            // True gives a Background frame and PrimaryColor value text; false gives LightGrey and
            // DarkGrey.
            popupParameterView.BorderFrameView.BackgroundColor = ( (bool)newValue ? Colors.Background : Colors.LightGrey);

            popupParameterView.ValueLabel.TextColor = ( (bool)newValue ? Colors.PrimaryColor : Colors.DarkGrey);

            // CanEdit already holds newValue when this callback runs; false sets the gesture's
            // command to null so taps do nothing.
            popupParameterView.ItemTapped.Command = (popupParameterView.CanEdit ? popupParameterView._tapCommand : null);
        }

        public bool CanEdit
        {
            get { return (bool)GetValue(CanEditProperty); }
            set { SetValue(CanEditProperty, value); }
        }

        #endregion

        /// <summary>
        /// Creates TitleLabel, ValueLabel, BorderFrameView and ItemTapped, which the callbacks
        /// above write to.
        /// </summary>
        public PopupParameterViewForCell()
        {
            InitializeComponent();
        }
    }
}
