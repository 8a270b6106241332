using Evravan.Forms.Services;
using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    [Xamarin.Forms.Xaml.XamlFilePath("Views/BigStatus.xaml")]
    public partial class BigStatus : Xamarin.Forms.ContentView
    {

        /// <summary>
        /// Large status panel for the monitored device.
        /// </summary>
        public BigStatus()
        {
            InitializeComponent();
        }

        private static void MachineStateInfoPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Bindable from a view model, so each new state value goes through
        /// MachineStateInfoPropertyChanged.
        /// </summary>
        public Evravan.Forms.Services.MachineStateInfo MachineStateInfo
        {
            set
            {
            }
        }
    }
}
