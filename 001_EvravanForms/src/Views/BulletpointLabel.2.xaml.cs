using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    [Xamarin.Forms.Xaml.XamlFilePath("Views/BulletpointLabel.xaml")]
    public partial class BulletpointLabel : Xamarin.Forms.ContentView
    {

        /// <summary>
        /// Label shown as one bullet-list item.
        /// </summary>
        public BulletpointLabel()
        {
            InitializeComponent();
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Changes go through TextPropertyChanged, the bindable-property callback.
        /// </summary>
        public string Text
        {
            set
            {
            }
        }
    }
}
