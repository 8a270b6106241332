/*
 * Declares an empty class with no base type and no members.
 */
using Evravan.Forms.Views;
using Xamarin.Forms.Platform.Android;

namespace Evravan.Forms.Droid.CustomRenderer
{
    public class CustomListViewRenderer
    {
    }
}
