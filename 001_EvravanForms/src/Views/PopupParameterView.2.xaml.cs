using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupParameterView : ContentView
	{
		/// <summary>
		/// Tap-to-edit row showing a single value; the whole wrapper is the tap target.
		/// </summary>
		public PopupParameterView()
		{
			InitializeComponent();
		}

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(PopupParameterView), propertyChanged: ValuePropertyChanged);
        private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        { 
            var popup = bindable as PopupParameterView;
            var newvalue = newValue as string;

            popup.ValueLabel.Text = newvalue;
        }
        public string Value
        {
            set { SetValue(ValueProperty, value); }
        }

        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(PopupParameterView), propertyChanged: ItemTappedCommandPropertyChanged);
        /// <summary>
        /// Replaces rather than adds the tap recognizer so rebinding leaves exactly one command on
        /// the wrapper.
        /// </summary>
        private static void ItemTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupParameterView = bindable as PopupParameterView;
            var command = (ICommand)newValue;
            // Snapshot with ToList so the removal loop does not modify the collection it iterates.
            var gestureRecognizers = popupParameterView.popupParameterViewWrapper.GestureRecognizers.ToList();

            foreach(var gestureRecognizer in gestureRecognizers)
            {
                popupParameterView.popupParameterViewWrapper.GestureRecognizers.Remove(gestureRecognizer);
            }

            var item = new TapGestureRecognizer { Command = command };
            popupParameterView.popupParameterViewWrapper.GestureRecognizers.Add(item);
        }
        public ICommand ItemTappedCommand
        {
            set { SetValue(ItemTappedCommandProperty, value); }
        }
    }
}
