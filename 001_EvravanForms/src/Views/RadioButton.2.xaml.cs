using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioButton : ContentView
    {
        public RadioButton()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(propertyName: nameof(IsSelected), returnType: typeof(bool), declaringType: typeof(RadioButton), defaultValue: default(bool),propertyChanged:IsSelectedPropertyChanged);
        /// <summary>
        /// newValue is boxed, so Equals(true) is used for the comparison. The state names must
        /// match the visual states declared on RadioButtonView.
        /// </summary>
        private static void IsSelectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            VisualStateManager.GoToState((bindable as RadioButton).RadioButtonView, newValue.Equals(true) ? "Selected" : "Unselected");
        }
        public bool IsSelected { set { SetValue(IsSelectedProperty, value); } }
    }
}
