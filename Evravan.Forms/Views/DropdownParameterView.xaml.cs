/*
 * Wraps a titled picker as a reusable view whose bindable properties are passed on to controls
 * declared in the XAML half of the class. Title, ItemSource and CanEdit each copy their new value
 * onto a child control from a property-changed callback. SelectedItem has no callback and is kept
 * in step with the picker by a two-way binding that the constructor sets up.
 */
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evravan.Forms.Styles;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DropdownParameterView : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            propertyName: nameof(Title),
            returnType: typeof(string),
            declaringType: typeof(DropdownParameterView),
            propertyChanged: TitlePropertyChanged
        );

        /// <summary>
        /// Callbacks fire only when the value differs from the last one, so the label keeps its
        /// XAML text until Title gets something other than its default null.
        /// </summary>
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (DropdownParameterView)bindable;
            control.TitleLabel.Text = (string)newValue;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(
            propertyName: nameof(ItemSource),
            returnType: typeof(IList),
            declaringType: typeof(DropdownParameterView),
            propertyChanged: ItemSourcePropertyChanged
        );

        private static void ItemSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (DropdownParameterView)bindable;
            control.DropDownPicker.ItemsSource = (IList)newValue;
        }

        public IList ItemSource
        {
            get => (IList)GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }

        /// <summary>
        /// No callback here, because the constructor's binding carries each picker selection into
        /// this property and, through the two-way default mode, on to whatever the caller bound.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            propertyName: nameof(SelectedItem),
            returnType: typeof(object),
            declaringType: typeof(DropdownParameterView),
            defaultBindingMode: BindingMode.TwoWay
        );

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        // Can Edit
        public static readonly BindableProperty CanEditProperty = BindableProperty.Create(
            propertyName: nameof(CanEdit),
            returnType: typeof(bool),
            declaringType: typeof(DropdownParameterView),
            defaultValue: true,
            propertyChanged: CanEditPropertyChanged
        );

        /// <summary>
        /// For example, setting CanEdit to false disables the picker and paints it LightGrey. The
        /// default of true never triggers this callback, so the picker keeps its XAML look until
        /// CanEdit is first set to false.
        /// </summary>
        private static void CanEditPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (DropdownParameterView)bindable;
            control.DropDownPicker.IsEnabled = (bool)newValue;
            control.DropDownPicker.BackgroundColor = (bool)newValue ? Colors.Background : Colors.LightGrey;
        }

        public bool CanEdit
        {
            get => (bool)GetValue(CanEditProperty);
            set => SetValue(CanEditProperty, value);
        }

        public DropdownParameterView()
        {
            InitializeComponent();
            // This binding must come after InitializeComponent, which creates DropDownPicker. Its
            // source is this view, so the path names this view's SelectedItem rather than a member
            // of the binding context.
            DropDownPicker.SetBinding(Picker.SelectedItemProperty, new Binding(
                path: "SelectedItem",
                mode: BindingMode.TwoWay,
                source: this
            ));
        }
    }
}
