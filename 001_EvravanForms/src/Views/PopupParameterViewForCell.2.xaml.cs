using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupParameterViewForCell : ContentView
	{
		/// <summary>
		/// Cell variant of the tap-to-edit row with a title and read-only support.
		/// </summary>
		public PopupParameterViewForCell()
		{
			InitializeComponent();
		}

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(PopupParameterViewForCell), propertyChanged: TitlePropertyChanged);
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupParameterViewForCell = bindable as PopupParameterViewForCell;
            var name = (string)newValue;

            popupParameterViewForCell.TitleLabel.Text = name;
        }
        public string Title
        {
            set { SetValue(TitleProperty, value); }
        }

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(PopupParameterViewForCell), propertyChanged: ValuePropertyChanged);
        private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupParameterViewForCell = bindable as PopupParameterViewForCell;
            var name = (string)newValue;

            popupParameterViewForCell.ValueLabel.Text = name;
        }
        public string Value
        {
            set { SetValue(ValueProperty, value); }
        }

        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(PopupParameterViewForCell), propertyChanged: ItemTappedCommandPropertyChanged);
        /// <summary>
        /// Clears all wrapper recognizers before adding the new one; a null command leaves an inert
        /// recognizer in place.
        /// </summary>
        private static void ItemTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupParameterViewForCell = bindable as PopupParameterViewForCell;
            var command = (ICommand)newValue;
            var gestureRecognizers = popupParameterViewForCell.popupParameterViewForCellWrapper.GestureRecognizers.ToList();

            foreach (var gestureRecognizer in gestureRecognizers)
            {
                popupParameterViewForCell.popupParameterViewForCellWrapper.GestureRecognizers.Remove(gestureRecognizer);
            }

            var item = new TapGestureRecognizer { Command = command };
            popupParameterViewForCell.popupParameterViewForCellWrapper.GestureRecognizers.Add(item);
        }
        public ICommand ItemTappedCommand
        {
            set { SetValue(ItemTappedCommandProperty, value); }
        }

        public static readonly BindableProperty CanEditProperty = BindableProperty.Create(nameof(CanEdit), typeof(bool), typeof(PopupParameterViewForCell), propertyChanged: CanEditPropertyChanged);
        /// <summary>
        /// Disabling the wrapper blocks the tap command, while the grey colour only signals it;
        /// both must change together.
        /// </summary>
        private static void CanEditPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupParameterViewForCell = bindable as PopupParameterViewForCell;
            var canEdit = (bool)newValue;
            // The callback never runs for the default false, so the row starts enabled and in the
            // normal colour until CanEdit is set.
            Color Color;

            popupParameterViewForCell.popupParameterViewForCellWrapper.IsEnabled = canEdit;
            if ( canEdit == false )
            {
                Color = Color.DarkGray;
            }
            else
            {
                Color = Color.FromHex("#707070");
            }
            popupParameterViewForCell.ValueLabel.TextColor = Color;
            // The chevron is tinted through its background colour, so its image must rely on
            // transparency for the tint to show.
            popupParameterViewForCell.chevronImage.BackgroundColor = Color;

        }
        public bool CanEdit
        {
            set { SetValue(CanEditProperty, value); }
        }
    }
}
