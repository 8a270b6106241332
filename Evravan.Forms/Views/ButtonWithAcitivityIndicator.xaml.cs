/*
 * A content view that pairs a button with an activity indicator: while IsBusy is true the
 * indicator shows and the button text is cleared, otherwise the button shows Title. Both
 * property-changed callbacks rebuild the button text from the current IsBusy and Title values, so
 * either property may be set first. Clicks are forwarded to the bound OnClick command.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonWithAcitivityIndicator : ContentView
    {
        public ButtonWithAcitivityIndicator()
        {
            // This must run first, because the property callbacks use the XAML-named
            // ActivityIndicator and Button elements that this call assigns.
            InitializeComponent();
        }

        #region IsBusy

        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(
            "IsBusy",
            typeof(bool),
            typeof(ButtonWithAcitivityIndicator),
            false,
            BindingMode.TwoWay,
            propertyChanged: IsBusyPropertyChanged);

        private static void IsBusyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var me = (ButtonWithAcitivityIndicator)bindable;
            me.ActivityIndicator.IsVisible = (bool)newValue;
            // A null text leaves only the indicator visible. When busy is cleared, Title is
            // restored, for example "Save" reappears once IsBusy becomes false.
            me.Button.Text = (bool)newValue ? null : me.Title;
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        #endregion

        #region Title
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            "Title",
            typeof(string),
            typeof(ButtonWithAcitivityIndicator),
            "",
            BindingMode.TwoWay,
            propertyChanged: TitlePropertyChanged);

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var me = (ButtonWithAcitivityIndicator)bindable;
            // If the title changes while the view is busy, the new value is stored but not shown
            // until IsBusy turns false.
            me.Button.Text = me.IsBusy ? null : (string)newValue;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        #endregion

        private void Handle_Clicked(object sender, EventArgs e)
        {
            // With no command bound, a click does nothing. Execute receives a null parameter, and
            // CanExecute is not checked here.
            OnClick?.Execute(null);
        }

        #region OnClick

        public static readonly BindableProperty OnClickProperty = BindableProperty.Create(
            "OnClick",
            typeof(Command),
            typeof(ButtonWithAcitivityIndicator),
            null,
            BindingMode.TwoWay,
            propertyChanged: OnClickPropertyChanged);

        private static void OnClickPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public Command OnClick
        {
            get { return (Command)GetValue(OnClickProperty); }
            set { SetValue(OnClickProperty, value); }
        }
        #endregion
    }
}
