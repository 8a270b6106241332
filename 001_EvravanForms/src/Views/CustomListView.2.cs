namespace Evravan.Forms.Views
{
    using Xamarin.Forms;

    /// <summary>
    /// ListView subclass that platform renderers can target by type.
    /// </summary>
    public class CustomListView : ListView
    {

        public CustomListView()
        {
        }
    }
}
