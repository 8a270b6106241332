/*
 * A list cell with a title label and a switch, exposing both as bindable properties so a binding
 * context can set the title and read or change the switch state.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    public partial class SwitchNavigationItemCell : CustomViewCell
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(SwitchNavigationItemCell), null, BindingMode.OneWay, null, TitlePropertyChanged, null, null, null);
        /// <summary>
        /// TwoWay by default, so a switch toggle can flow back to whatever IsSwitchActivated is
        /// bound to.
        /// </summary>
        public static readonly BindableProperty IsSwitchActivatedProperty = BindableProperty.Create("IsSwitchActivated", typeof(bool), typeof(SwitchNavigationItemCell), default(bool), BindingMode.TwoWay, null, null, null, null, null);

        public SwitchNavigationItemCell()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates ActiavtedSwitch; the switch binds to
            // this cell's own property, not the binding context.
            ActiavtedSwitch.SetBinding(Switch.IsToggledProperty, new Binding(nameof(IsSwitchActivated), mode: BindingMode.TwoWay, source: this));
        }

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = (SwitchNavigationItemCell)bindable;
            // The label is written directly rather than bound, so each Title change, including
            // null, replaces its text.
            cell.TitleView.Text = (string)newValue;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool IsSwitchActivated
        {
            get => (bool)GetValue(IsSwitchActivatedProperty);
            set => SetValue(IsSwitchActivatedProperty, value);
        }
    }
}
