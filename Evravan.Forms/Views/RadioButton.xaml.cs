/*
 * Shows or hides the CheckedFrame declared in the XAML as the bindable IsSelected changes, so a
 * view model can drive the radio mark through a one-way binding.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evravan.Forms.Styles;

namespace Evravan.Forms.Views 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RadioButton : ContentView
	{
        public static readonly BindableProperty IsSelectedProperty =
        BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(RadioButton), false, defaultBindingMode: BindingMode.OneWay, propertyChanged: IsSelectedPropertyChanged);

		public RadioButton()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The callback runs only when the value actually changes, so the default false leaves
		/// CheckedFrame as the XAML declares it until IsSelected is first set.
		/// </summary>
		static void IsSelectedPropertyChanged(BindableObject bindable, Object oldValue, Object newValue)
        {
            var control = (RadioButton)bindable;
            control.CheckedFrame.IsVisible = (bool)newValue;
        }
		
		public bool IsSelected
		{
			set { SetValue(IsSelectedProperty, value); }
			get { return (bool)GetValue(IsSelectedProperty); }
		}
	}
}
