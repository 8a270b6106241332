/*
 * A list cell with three bindable properties whose changes are pushed into child controls named in
 * its XAML: the title goes to a label's text, while the value and tap command go onto a nested
 * popup view's own bindable properties. The change handlers reach those children, so they rely on
 * the constructor having loaded the XAML first.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Evravan.Forms.Views {
    public partial class PopupParameterValueCell : CustomViewCell
    {
		public static readonly BindableProperty TitleProperty =
			BindableProperty.Create(nameof(Title), typeof(string), typeof(PopupParameterValueCell), null, propertyChanged: TitlePropertyChanged);

		public static readonly BindableProperty ValueProperty =
			BindableProperty.Create(nameof(Value), typeof(string), typeof(PopupParameterValueCell), null, propertyChanged: ValuePropertyChanged);

		public static readonly BindableProperty ItemTappedCommandProperty =
			BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(PopupParameterValueCell), null, propertyChanged: ItemTappedCommandPropertyChanged);

		public PopupParameterValueCell()
        {
            // Creates TitleLabel and PopupParameter; the property-changed handlers below
            // dereference them.
            InitializeComponent();
        }

		private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var ctrl = (PopupParameterValueCell)bindable;
			// Copies the new title straight into the label, so the label shows whatever was last
			// assigned, including null.
			ctrl.TitleLabel.Text = (string)newValue;
		}

		public string Title
		{
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var ctrl = (PopupParameterValueCell)bindable;
			// Assigns the child's property directly instead of binding, so changes flow one way
			// only, from this cell to the popup view.
			ctrl.PopupParameter.SetValue(PopupParameterView.ValueProperty, newValue);
		}

		public string Value
		{
			get => (string)GetValue(ValueProperty);
			set => SetValue(ValueProperty, value);
		}

		private static void ItemTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var ctrl = (PopupParameterValueCell)bindable;
			// The command object is handed through unchanged, so taps are handled by the popup
			// view.
			ctrl.PopupParameter.SetValue(PopupParameterView.ItemTappedCommandProperty, newValue);
		}

		public ICommand ItemTappedCommand
		{
			get => (ICommand)GetValue(ItemTappedCommandProperty);
			set => SetValue(ItemTappedCommandProperty, value);
		}
	}
}
