using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml          ;

namespace Evravan.Forms.Views
{
    [Xamarin.Forms.Xaml.XamlFilePath("Views/ButtonWithAcitivityIndicator.xaml")]
    public partial class ButtonWithAcitivityIndicator : Xamarin.Forms.ContentView
    {
        /// <summary>
        /// Bindable-property setup runs once per type, before any instance is created.
        /// </summary>
        static ButtonWithAcitivityIndicator()
        {
        }

        public ButtonWithAcitivityIndicator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Change callbacks are static, so they reach the instance through the bindable argument.
        /// </summary>
        private static void IsBusyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// When true, the control shows an activity indicator for work in progress.
        /// </summary>
        public bool IsBusy
        {
            set
            {
            }
        }

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public string Title
        {
            set
            {
            }
        }

        private static void OnClickPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Click handler wired up in XAML. It relays the tap to the bound OnClick command.
        /// </summary>
        private void Handle_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Command bound by the view model and run on click.
        /// </summary>
        public Xamarin.Forms.Command OnClick
        {
            set
            {
            }
        }
    }
}
