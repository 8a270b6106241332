/*
 * Exposes a bindable Command on a XAML-defined content view and forwards each new value to the
 * view's TabGesture element. The bindable property stores the value, and its change callback
 * pushes that value to TabGesture.Command.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlImageButton : ContentView
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ControlImageButton), null, propertyChanged: CommandPropertyChanged);

        public ControlImageButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs only when the stored value actually changes, so TabGesture.Command stays at its
        /// XAML value until Command is first set to something other than null.
        /// </summary>
        private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var controlImageButton = (ControlImageButton)bindable;
            controlImageButton.TabGesture.Command = (ICommand)newValue;
        }

        public ICommand Command
        {
            // Reads the bindable store, not TabGesture.Command.
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
