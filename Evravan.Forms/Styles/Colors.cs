/*
 * Defines the app's color palette as static properties, each parsed from a hex string through
 * Color.FromHex. Every property builds a new Color value on each access, and nothing is cached.
 * Eight-digit strings are read as alpha, red, green, blue, so a leading FF means fully opaque.
 * Six-digit strings are read as plain red, green, blue with full opacity.
 */
using Xamarin.Forms;

namespace Evravan.Forms.Styles
{
    public static class Colors
    {
        public static Color PrimaryColor => Color.FromHex("FF0099CC");
        public static Color Background => Color.FromHex("FFFFFFFF");
        /// <summary>
        /// The leading # is accepted by FromHex. Alpha 0x99 is 153 of 255, about 60 percent opaque,
        /// which lets content show through.
        /// </summary>
        public static Color HambugerTransparentBackground => Color.FromHex("#9904040F");
        public static Color ActionColor => Color.FromHex("FF0078A1");
        public static Color TextAccentLightGrey => Color.FromHex("FF5A646A");
        public static Color Error => Color.FromHex("FFD82300");
        public static Color LightGrey => Color.FromHex("FFEBEDED");
        public static Color DarkGrey => Color.FromHex("FF828787");
        public static Color Success => Color.FromHex("FFB4CD32");
        public static Color Warning => Color.FromHex("FFFAC337");
        public static Color NavBarTextColor => Color.FromHex("FFFFFFFF");
        public static Color ErrorTitleTextColor => Color.FromHex("FFFFFFFF");
        /// <summary>
        /// Alpha 0xB3 is 179 of 255, about 70 percent opaque white, which is softer than the title
        /// text.
        /// </summary>
        public static Color ErrorDesciptionTextColor => Color.FromHex("B3FFFFFF");
        public static Color StatusBarTextColor => Color.FromHex("FFFFFFFF");
        public static Color SystemBlue => Color.FromHex("FF8CAFD2");
        public static Color ActivityIndicatorLabelColor => Color.FromHex("FFA6A8AB");
        public static Color ActivityIndicatorColor => Color.FromHex("FF6A717D");
        /// <summary>
        /// Only six digits are given, so FromHex reads them as red, green, blue and gives the color
        /// full opacity.
        /// </summary>
        public static Color StatusBarRunningColor => Color.FromHex("43B02A");
        public static Color HeaderText => Color.FromHex("FF000000");
        public static Color NavigationTextColor => Color.FromHex("FF5A646A");
        public static Color SeperatorBorderColor => Color.FromHex("FFEBEDED");
        public static Color ParameterColor => Color.FromHex("FF5A646A");
        public static Color ButtonDisabledColor => Color.FromHex("FFD2E3EB");
        public static Color ButtonColor => Color.FromHex("FF5A646A");
        public static Color ButtonActionColor => Color.FromHex("FF0078A1");
        public static Color ButtonPressingColor => Color.FromHex("FF0099CC");
        /// <summary>
        /// Reads ActionColor on each access, so the two always give the same value, and changing
        /// ActionColor changes this one too.
        /// </summary>
        public static Color TextHighlightColor => ActionColor;
    }
}
