using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DropdownParameterView : ContentView
	{
		/// <summary>
		/// Labelled setting row backed by a picker; read-only state greys the picker out instead of
		/// hiding it.
		/// </summary>
		public DropdownParameterView()
		{
			InitializeComponent();
		}

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(DropdownParameterView), propertyChanged: TitlePropertyChanged);
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var dropdownParameterView = bindable as DropdownParameterView;
            var title = newValue as string;

            dropdownParameterView.TitleLabel.Text = title;
        }
        public string Title
        {
            set { SetValue(TitleProperty, value); }
        }

        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(nameof(ItemSource), typeof(IList), typeof(DropdownParameterView), propertyChanged: ItemSourcePropertyChanged);
        private static void ItemSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var dropdownParameterView = bindable as DropdownParameterView;
            var itemSource = (IList)newValue;

            dropdownParameterView.ParameterPicker.ItemsSource = itemSource;
        }
        public IList ItemSource
        {
            set { SetValue(ItemSourceProperty, value); }
        }

        /// <summary>
        /// Stored only: no callback pushes it into the picker, so setting it does not change the
        /// picker's selection.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(DropdownParameterView));
        public object SelectedItem
        {
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly BindableProperty CanEditProperty = BindableProperty.Create(nameof(CanEdit), typeof(bool), typeof(DropdownParameterView), propertyChanged: CanEditPropertyChanged);
        /// <summary>
        /// Disables the picker and recolours its text and placeholder together so a read-only row
        /// looks and behaves inert.
        /// </summary>
        private static void CanEditPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var dropdownParameterView = bindable as DropdownParameterView;
            var canEdit = (bool)newValue;
            Color Color;

            // Default false means the picker stays enabled until CanEdit is set at least once,
            // because the callback does not run for the default value.
            if (canEdit == false)
            {
                Color = Color.DarkGray;
            }
            else
            {
                Color = Color.FromHex("#707070");
            }

            dropdownParameterView.ParameterPicker.IsEnabled = canEdit;
            dropdownParameterView.ParameterPicker.TextColor = Color;
            dropdownParameterView.ParameterPicker.TitleColor = Color;
        }
        public bool CanEdit
        {
            set { SetValue(CanEditProperty, value); }
        }
    }
}
