/*
 * A ViewCell subclass that adds one bindable Color property, defaulting to the shared
 * Styles.Colors.Background value.
 */
using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    public class CustomViewCell : ViewCell
    {
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(
                nameof(SelectedBackgroundColor),
                typeof(Color),
                typeof(CustomViewCell), Styles.Colors.Background);

        public Color SelectedBackgroundColor
        {
            // The value lives in the bindable property system, so XAML bindings and styles can set
            // it as well as code.
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }
    }
}
