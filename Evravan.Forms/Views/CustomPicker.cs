/*
 * Extends the Xamarin.Forms Picker with three bindable properties: an image name, a border color
 * and a color for disabled text. Each has a default value and binds two-way unless a binding says
 * otherwise. The class only stores these values and does no drawing of its own.
 */
using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    public class CustomPicker : Picker
    {
        /// <summary>
        /// Reads as pickerDown.png until a value is set or bound.
        /// </summary>
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(
            propertyName: "Image",
            returnType: typeof(string),
            declaringType: typeof(CustomPicker),
            defaultValue: "pickerDown.png",
            defaultBindingMode: BindingMode.TwoWay);

        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Starts as Styles.Colors.Background until a value is set.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            propertyName: "BorderColor",
            returnType: typeof(Color),
            declaringType: typeof(CustomViewCell),
            defaultValue: Styles.Colors.Background,
            defaultBindingMode: BindingMode.TwoWay);

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        /// <summary>
        /// Starts as Styles.Colors.DarkGrey; the picker itself never reads this value.
        /// </summary>
        public static readonly BindableProperty DisabledTextColorProperty = BindableProperty.Create(
            propertyName: "DisabledTextColor",
            returnType: typeof(Color),
            declaringType: typeof(CustomViewCell),
            defaultValue: Styles.Colors.DarkGrey,
            defaultBindingMode: BindingMode.TwoWay);

        public Color DisabledTextColor
        {
            get { return (Color)GetValue(DisabledTextColorProperty); }
            set { SetValue(DisabledTextColorProperty, value); }
        }
    }
}
