/*
 * Renders a custom text field with no native background and centered text. When the element asks
 * for a numeric keyboard type, it switches to a number keypad that allows a decimal point.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Evravan.Forms.Droid.Renderers;
using Evravan.Forms.Views;
using Xamarin.Forms;
using EntryRenderer = Xamarin.Forms.Platform.Android.EntryRenderer;

[assembly: ExportRenderer(typeof(SquareTextField), typeof(SquareTextFieldRenderer))]
namespace Evravan.Forms.Droid.Renderers
{
    public class SquareTextFieldRenderer : EntryRenderer
    {
        public SquareTextFieldRenderer(Context context) :
            base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null) return;

            if (Element != null)
            {
                // Only the Numeric type changes the input type; any other type keeps the base
                // renderer's setting.
                if (((SquareTextField) Element).CustomKeyboardType == CustomKeyboardType.Numeric)
                    Control.SetRawInputType(InputTypes.ClassNumber |
                                            InputTypes.NumberFlagDecimal);
            }
            
            // A null background removes the platform's default field decoration, including its
            // underline.
            Control.Background = null;
            Control.Gravity = GravityFlags.Center;
            Control.TextAlignment = Android.Views.TextAlignment.Center;
        }
    }
}
