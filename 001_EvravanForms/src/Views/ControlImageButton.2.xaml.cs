using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    [Xamarin.Forms.Xaml.XamlFilePath("Views/ControlImageButton.xaml")]
    public partial class ControlImageButton : Xamarin.Forms.ContentView
    {
        /// <summary>
        /// Bindable-property setup runs once per type, before any instance is created.
        /// </summary>
        static ControlImageButton()
        {
        }

        public ControlImageButton()
        {
            InitializeComponent();

        }

        private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

        }

        /// <summary>
        /// Command bound by the view model for this image button. Changes go through
        /// CommandPropertyChanged.
        /// </summary>
        public System.Windows.Input.ICommand Command
        {
            set
            {
            }
        }
    }
}
