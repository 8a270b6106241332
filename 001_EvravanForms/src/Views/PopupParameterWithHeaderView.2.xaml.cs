using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupParameterWithHeaderView : ContentView
	{
		/// <summary>
		/// Tap-to-edit row with a header label above the value.
		/// </summary>
		public PopupParameterWithHeaderView()
		{
			InitializeComponent();
		}

        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(string), typeof(PopupParameterWithHeaderView), propertyChanged: HeaderPropertyChanged);
        private static void HeaderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popup = bindable as PopupParameterWithHeaderView;
            var newvalue = newValue as string;

            popup.HeaderLabel.Text = newvalue;
        }
        public string Header
        {
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(PopupParameterWithHeaderView), propertyChanged: ValuePropertyChanged);
        private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popup = bindable as PopupParameterWithHeaderView;
            var newvalue = newValue as string;

            popup.ValueLabel.Text = newvalue;
        }
        public string Value
        {
            set { SetValue(ValueProperty, value); }
        }

        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(PopupParameterWithHeaderView), propertyChanged: ItemTappedCommandPropertyChanged);
        /// <summary>
        /// One recognizer at a time: existing ones are removed from a copied list, then the new
        /// command is attached.
        /// </summary>
        private static void ItemTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupParameterWithHeaderView = bindable as PopupParameterWithHeaderView;
            var command = (ICommand)newValue;
            var gestureRecognizers = popupParameterWithHeaderView.popupParameterWithHeaderViewWrapper.GestureRecognizers.ToList();

            foreach (var gestureRecognizer in gestureRecognizers)
            {
                popupParameterWithHeaderView.popupParameterWithHeaderViewWrapper.GestureRecognizers.Remove(gestureRecognizer);
            }

            var item = new TapGestureRecognizer { Command = command };
            popupParameterWithHeaderView.popupParameterWithHeaderViewWrapper.GestureRecognizers.Add(item);
        }
        public ICommand ItemTappedCommand
        {
            set { SetValue(ItemTappedCommandProperty, value); }
        }
    }
}
