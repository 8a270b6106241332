/*
 * A list cell that shows one button, with its text and command supplied through two bindable
 * properties. Neither property is bound to the button in markup. Instead, each property's change
 * callback copies the new value onto the ButtonElement child that InitializeComponent creates.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonNavigationItemCell : CustomViewCell
    {
        /// <summary>
        /// Defaults to null. The callback fires only when a set value differs from the current one,
        /// so the button keeps its markup text until a non-null title arrives.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(
                nameof(Title), typeof(string),
                typeof(ButtonNavigationItemCell),
                null, BindingMode.OneWay,
                propertyChanged: TitlePropertyChanged);

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ButtonNavigationItemCell)bindable;
            // A null title clears the button text.
            view.ButtonElement.Text = (string)newValue;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly BindableProperty ButtonCommandProperty =
            BindableProperty.Create(
                nameof(ButtonCommand), typeof(ICommand),
                typeof(ButtonNavigationItemCell),
                null, BindingMode.OneWay,
                propertyChanged: ButtonCommandPropertyChanged);

        private static void ButtonCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ButtonNavigationItemCell)bindable;
            // The Xamarin.Forms Button uses the command's CanExecute to enable itself. Assigning
            // null detaches the command, and the button no longer invokes anything.
            view.ButtonElement.Command = (ICommand)newValue;
        }

        public ICommand ButtonCommand
        {
            get => (ICommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        public ButtonNavigationItemCell()
        {
            // This creates ButtonElement, which both callbacks dereference.
            InitializeComponent();
        }
    }
}
