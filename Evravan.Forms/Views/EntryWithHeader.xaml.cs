/*
 * Code-behind for a content view whose constructor only loads its XAML-defined layout.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Prism.Navigation;

namespace Evravan.Forms.Views
{
    public partial class EntryWithHeader : ContentView
    {
        public EntryWithHeader()
        {
            InitializeComponent();
        }
    }
}
