using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace Evravan.Forms.Views
{
    public class SquareTextField : Entry
    {
        /// <summary>
        /// Applies only on Android through the platform-specific configuration.
        /// </summary>
        public CustomKeyboardType CustomKeyboardType { set { On<Android>().SetCustomKeyboardType(value); } }
    }
}
