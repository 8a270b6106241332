/*
 * Code-behind for a list cell whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evravan.Forms.Styles;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BluetoothDeviceCell : ViewCell
    {
        public BluetoothDeviceCell()
        {
            // Builds the XAML-defined view tree.
            InitializeComponent();
        }
    }
}
