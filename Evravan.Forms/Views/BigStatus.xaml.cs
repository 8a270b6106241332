/*
 * Shows a machine's status as a colored frame with a subtitle. Binding or setting MachineStateInfo
 * runs a static callback. The callback copies the info's background color onto the FrameView
 * element and its text onto the StatusSubtitle label. Both elements exist only after
 * InitializeComponent has built the XAML tree.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evravan.Forms.Services;
using Evravan.Forms.Styles;

namespace Evravan.Forms.Views
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BigStatus : ContentView
    {
        public static readonly BindableProperty MachineStateInfoProperty =
            BindableProperty.Create("MachineStateInfo", typeof(MachineStateInfo), typeof(BigStatus), null, BindingMode.OneWay, null, MachineStateInfoPropertyChanged);

        private static void MachineStateInfoPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BigStatus mc = (BigStatus)bindable;
            // A null value leaves the previous color and text on screen instead of clearing them.
            if (newValue != null)
            {
                MachineStateInfo msi = (MachineStateInfo)newValue;
                mc.FrameView.BackgroundColor = msi.BgColor;
                mc.StatusSubtitle.Text = msi.Text;
            }
        }

        public MachineStateInfo MachineStateInfo
        {
            get { return (MachineStateInfo)GetValue(MachineStateInfoProperty); }
            set { SetValue(MachineStateInfoProperty, value); }
        }

        public BigStatus ()
		{
			InitializeComponent ();
		}
	}
}
