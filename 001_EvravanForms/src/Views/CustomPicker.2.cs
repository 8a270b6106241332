using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    /// <summary>
    /// Picker subclass whose extra properties are read by platform renderers.
    /// </summary>
    public class CustomPicker : Xamarin.Forms.Picker
    { 

        static CustomPicker()
        {

        }

        public CustomPicker()
        {
        }

        /// <summary>
        /// Name of the image resource for the picker, given as a string rather than an ImageSource.
        /// </summary>
        public string Image
        {
            set
            {
            }
        }

        public Xamarin.Forms.Color BorderColor
        {
            set
            {
            }
        }

        /// <summary>
        /// Text colour used while the picker is disabled.
        /// </summary>
        public Xamarin.Forms.Color DisabledTextColor
        {
            set
            {
            }
        }
    }
}
