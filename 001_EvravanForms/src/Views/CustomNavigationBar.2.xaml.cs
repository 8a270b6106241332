using System.Windows.Input;
using Xamarin.Forms;


namespace Evravan.Forms.Views
{
    [Xamarin.Forms.Xaml.XamlFilePath("Views/CustomNavigationBar.xaml")]
    public partial class CustomNavigationBar : Xamarin.Forms.ContentView
    {

        /// <summary>
        /// Top bar for screens: title, device name and connection state, back or hamburger button.
        /// </summary>
        public CustomNavigationBar()
        {
            InitializeComponent();


        }

        /// <summary>
        /// Every bindable property here has a static change callback that gets the instance through
        /// the bindable argument.
        /// </summary>
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public string Title
        {
            set
            {
            }
        }

        private static void DeviceNamePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Name of the connected device. It applies together with HasDevice.
        /// </summary>
        public string DeviceName
        {
            set
            {
            }
        }

        private static void CanGoBackPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Decides whether the left item acts as back navigation.
        /// </summary>
        public bool CanGoBack
        {
            set
            {
            }
        }

        private static void HasHambugerPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Shows the menu button at the left item. The property name is spelled as it stands and is
        /// used in XAML bindings.
        /// </summary>
        public bool HasHambuger
        {
            set
            {
            }
        }

        private static void HasDevicePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public bool HasDevice
        {
            set
            {
            }
        }

        private static void IsConnectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Connection state of the monitored device, shown in the bar.
        /// </summary>
        public bool IsConnected
        {
            set
            {
            }
        }

        private static void LeftItemCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Command run when the left item is tapped, whether back or menu.
        /// </summary>
        public System.Windows.Input.ICommand LeftItemCommand
        {
            set
            {
            }
        }

        private static void TitleImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Image shown in the title area.
        /// </summary>
        public Xamarin.Forms.ImageSource TitleImage
        {
            set
            {
            }
        }
    }
}
