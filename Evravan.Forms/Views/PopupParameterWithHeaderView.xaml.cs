/*
 * Pairs a header label with a PopupParameterView and exposes the inner view's value and tap
 * command at this outer level. Each bindable property forwards its new value in its change
 * handler: Header goes to HeaderLabel.Text, while Value and ItemTappedCommand are set onto the
 * inner PopupParameter's matching bindable properties. Forwarding runs only in this direction, so
 * changes made inside PopupParameter do not update this view's properties.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupParameterWithHeaderView: ContentView
    {
        public PopupParameterWithHeaderView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// With a null default, the label keeps whatever text the XAML gives it until Header is
        /// first assigned.
        /// </summary>
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(propertyName: "Header", returnType: typeof(string), declaringType: typeof(PopupParameterWithHeaderView), defaultValue: null, propertyChanged: HeaderPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        static void HeaderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (PopupParameterWithHeaderView)bindable;
            page.HeaderLabel.Text = (string)newValue;
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

       

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(propertyName: "Value", returnType: typeof(string), declaringType: typeof(PopupParameterWithHeaderView), propertyChanged: ValuePropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (PopupParameterWithHeaderView)bindable;
            // Setting through PopupParameterView.ValueProperty rather than a plain field lets the
            // inner view's own change handling run.
            page.PopupParameter.SetValue(PopupParameterView.ValueProperty, newValue);
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(propertyName: "ItemTappedCommand", returnType: typeof(ICommand), declaringType: typeof(PopupParameterWithHeaderView), propertyChanged: ItemTappedCommandPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        static void ItemTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (PopupParameterWithHeaderView)bindable;
            // The command is handed over unchanged, so taps inside the inner view invoke the
            // command bound here.
            page.PopupParameter.SetValue(PopupParameterView.ItemTappedCommandProperty,newValue);
        }

        public ICommand ItemTappedCommand
        {
            get { return (ICommand)GetValue(ItemTappedCommandProperty); }
            set { SetValue(ItemTappedCommandProperty, value); }
        }
    }
}
