/*
 * Extends the platform button with seven bindable appearance settings for disabled, pressing and
 * highlight states. Each is a plain one-way property with no change callback, and this class never
 * reads them. They alter the look only where other code consults them. Colors default to
 * Color.Default and IsHighlighted to false.
 */
using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    /// <summary>
    /// The base is written fully qualified because inside this namespace the bare name Button
    /// resolves to this class itself.
    /// </summary>
    public class Button : Xamarin.Forms.Button
    {
        /// <summary>
        /// Registered under the name DisabledColor, which XAML bindings and styles use to find it.
        /// </summary>
        public static readonly BindableProperty DisabledColorProperty =
            BindableProperty.Create("DisabledColor", typeof(Color), typeof(Button), Color.Default, BindingMode.OneWay);
        public Color DisabledColor
        {
            get { return (Color)GetValue(DisabledColorProperty); }
            set { SetValue(DisabledColorProperty, value); }
        }

        /// <summary>
        /// PressingColor and PressingTextColor pair a background and a text color, both left at
        /// Color.Default unless set in XAML or code.
        /// </summary>
        public static readonly BindableProperty PressingColorProperty =
            BindableProperty.Create("PressingColor", typeof(Color), typeof(Button), Color.Default, BindingMode.OneWay);
        public Color PressingColor
        {
            get { return (Color)GetValue(PressingColorProperty); }
            set { SetValue(PressingColorProperty, value); }
        }

        public static readonly BindableProperty PressingTextColorProperty =
            BindableProperty.Create("PressingTextColor", typeof(Color), typeof(Button), Color.Default, BindingMode.OneWay);
        public Color PressingTextColor
        {
            get { return (Color)GetValue(PressingTextColorProperty); }
            set { SetValue(PressingTextColorProperty, value); }
        }

        /// <summary>
        /// IsHighlighted is a flag alongside three Highlight colors for text, border and
        /// background; setting the flag alone changes nothing in this class.
        /// </summary>
        public static readonly BindableProperty IsHighlightedProperty =
            BindableProperty.Create("IsHighlighted", typeof(bool), typeof(Button), false, BindingMode.OneWay);
        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        public static readonly BindableProperty HighlightTextColorProperty =
            BindableProperty.Create("HighlightTextColor", typeof(Color), typeof(Button), Color.Default, BindingMode.OneWay);
        public Color HighlightTextColor
        {
            get { return (Color)GetValue(HighlightTextColorProperty); }
            set { SetValue(HighlightTextColorProperty, value); }
        }

        public static readonly BindableProperty HighlightBorderColorProperty =
            BindableProperty.Create("HighlightBorderColor", typeof(Color), typeof(Button), Color.Default, BindingMode.OneWay);
        public Color HighlightBorderColor
        {
            get { return (Color)GetValue(HighlightBorderColorProperty); }
            set { SetValue(HighlightBorderColorProperty, value); }
        }

        public static readonly BindableProperty HighlightBackgroundColorProperty =
            BindableProperty.Create("HighlightBackgroundColor", typeof(Color), typeof(Button), Color.Default, BindingMode.OneWay);
        public Color HighlightBackgroundColor
        {
            get { return (Color)GetValue(HighlightBackgroundColorProperty); }
            set { SetValue(HighlightBackgroundColorProperty, value); }
        }
    }
}
