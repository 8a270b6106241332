using Evravan.Forms.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Evravan.Forms.Views
{
    [Xamarin.Forms.Xaml.XamlFilePath("Views/HamburgerMenu.xaml")]
    public partial class HamburgerMenu : Xamarin.Forms.ContentView
    {
        /// <summary>
        /// Bindable-property setup runs once per type, before any instance is created.
        /// </summary>
        static HamburgerMenu()
        {
        }

        /// <summary>
        /// Side menu shown from the navigation bar.
        /// </summary>
        public HamburgerMenu()
        {
            InitializeComponent();
        }

        private static void LeftSwipeCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Command bound by the view model and run on a left swipe, for example to close the menu.
        /// </summary>
        public System.Windows.Input.ICommand LeftSwipeCommand
        {
            set
            {
            }
        }
    }
}
