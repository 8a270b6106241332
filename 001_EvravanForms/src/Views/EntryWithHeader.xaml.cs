using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Prism.Navigation;

namespace Evravan.Forms.Views
{
    public partial class EntryWithHeader : ContentView
    {
    }
}
