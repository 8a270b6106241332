/*
 * Wraps a label from the XAML layout so it can be bound through a single Text property. Each
 * change of Text is pushed straight into the LabelView element by the change callback.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BulletpointLabel : ContentView
	{
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(BulletpointLabel), null, BindingMode.OneWay, null, TextPropertyChanged);

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BulletpointLabel cl = (BulletpointLabel)bindable;
            // A null value is passed straight through, so the label shows no text.
            cl.LabelView.Text = (string)newValue;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

		public BulletpointLabel ()
		{
			InitializeComponent ();
		}
    }
}
