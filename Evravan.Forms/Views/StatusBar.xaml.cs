/*
 * A Xamarin.Forms view exposes two bindable properties and forwards their values to named elements
 * from its XAML. A state value sets the view's background colour and the StatusSubtitle text. A
 * command value becomes the Command of ItemTapped. Both forwards run in static change callbacks,
 * which cast the bindable back to StatusBar.
 */
using System.Windows.Input;
using Evravan.Forms.Services;
using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    public partial class StatusBar : ContentView
    {
        public StatusBar()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty MachineStateInfoProperty = BindableProperty.Create(
            propertyName: "MachineStateInfo",
            returnType: typeof(MachineStateInfo),
            declaringType: typeof(StatusBar),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: MachineStateInfoPropertyChanged);

        private static void MachineStateInfoPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var statusBar = (StatusBar) bindable;
            // A null state returns early, so the last colour and subtitle stay shown rather than
            // being cleared.
            if (newValue == null) return;
            var state = (MachineStateInfo) newValue;
            statusBar.BackgroundColor = state.BgColor;
            statusBar.StatusSubtitle.Text = state.Text;
        }

        public MachineStateInfo MachineStateInfo
        {
            get => (MachineStateInfo)GetValue(MachineStateInfoProperty);
            set => SetValue(MachineStateInfoProperty, value);
        }

        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(
            propertyName: "TappedCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(StatusBar),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: TappedCommandPropertyChanged);
        
        private static void TappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var statusBar = (StatusBar) bindable;
            // Unlike the state callback, null is passed through, so clearing the binding detaches
            // the command from ItemTapped.
            statusBar.ItemTapped.Command = (ICommand)newValue;
        }

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }
    }
}
