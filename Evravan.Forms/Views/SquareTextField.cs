/*
 * Subclass of the Xamarin.Forms Entry that adds only a settable CustomKeyboardType value, with no
 * behaviour of its own.
 */
using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    public class SquareTextField : Entry
    {

        public CustomKeyboardType CustomKeyboardType { set; get; }

        public SquareTextField()
        {
        }

    }

}
