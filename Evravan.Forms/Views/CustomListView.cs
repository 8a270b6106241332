/*
 * Subclasses ListView with a parameterless constructor and no added behavior.
 */
using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    public class CustomListView : ListView
    {
        public CustomListView() { }
    }
}
