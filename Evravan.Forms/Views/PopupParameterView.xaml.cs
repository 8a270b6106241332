/*
 * Exposes a text value and a tap command as bindable properties and passes each one onto a child
 * control from the XAML half of the class. Both run one way: property-changed callbacks copy the
 * view's property onto EntryView.Text or ItemTapped.Command.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupParameterView : ContentView
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            propertyName: nameof(Value),
            returnType: typeof(string),
            declaringType: typeof(PopupParameterView),
            propertyChanged: ValuePropertyChanged
        );

        /// <summary>
        /// Runs only when Value changes, so the entry keeps its XAML text while Value stays at its
        /// default null.
        /// </summary>
        private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (PopupParameterView)bindable;
            control.EntryView.Text = (string)newValue;
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(
            propertyName: nameof(ItemTappedCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(PopupParameterView),
            propertyChanged: ItemTappedCommandPropertyChanged
        );

        /// <summary>
        /// A new command replaces the old one on ItemTapped directly, and a null value leaves
        /// ItemTapped with no command.
        /// </summary>
        private static void ItemTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (PopupParameterView)bindable;
            control.ItemTapped.Command = (ICommand)newValue;
        }

        public ICommand ItemTappedCommand
        {
            get => (ICommand)GetValue(ItemTappedCommandProperty);
            set => SetValue(ItemTappedCommandProperty, value);
        }

        public PopupParameterView()
        {
            InitializeComponent();
        }
    }
}
