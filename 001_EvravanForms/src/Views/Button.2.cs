using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    /// <summary>
    /// Shares its simple name with Xamarin.Forms.Button. Files that import both namespaces must
    /// qualify it.
    /// </summary>
    public class Button : Xamarin.Forms.Button
    {
        /// <summary>
        /// The static constructor runs before first use, which is where bindable properties are set
        /// up.
        /// </summary>
        static Button()
        {
        }

        /// <summary>
        /// Colour for the disabled state.
        /// </summary>
        public Xamarin.Forms.Color DisabledColor
        {
            set
            {
            }
        }

        /// <summary>
        /// Colours for the pressed state, for the background and the text.
        /// </summary>
        public Xamarin.Forms.Color PressingColor
        {
            set
            {
            }
        }

        public Xamarin.Forms.Color PressingTextColor
        {
            set
            {
            }
        }

        /// <summary>
        /// Switches the button to the Highlight colours that follow.
        /// </summary>
        public bool IsHighlighted
        {
            set
            {
            }
        }

        public Xamarin.Forms.Color HighlightTextColor
        {
            set
            {
            }
        }

        public Xamarin.Forms.Color HighlightBorderColor
        {
            set
            {
            }
        }

        public Xamarin.Forms.Color HighlightBackgroundColor
        {
            set
            {
            }
        }


    }
}
