/*
 * A list cell that shows a title and a value as text. Each of its two bindable string properties
 * has a change callback that copies the new string straight into a child element from the XAML
 * markup, CellTitle or CellValue. The displayed text therefore follows bindings without any
 * further code in the cell.
 */
using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    public partial class ActValueTextCell : CustomViewCell
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(
                propertyName: "Title",
                returnType: typeof(string),
                defaultValue: null,
                declaringType: typeof(ActValueTextCell),
                defaultBindingMode: BindingMode.OneWay,
                validateValue: null,
                propertyChanged: TitlePropertyChanged);


        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(
                propertyName: "CellValue",
                returnType: typeof(string),
                defaultValue: null,
                declaringType: typeof(ActValueTextCell),
                defaultBindingMode: BindingMode.OneWay,
                validateValue: null,
                propertyChanged: ValuePropertyChanged);


        public ActValueTextCell()
        {
            // Creates the CellTitle and CellValue elements that the change callbacks write into.
            InitializeComponent();
        }

        static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callbacks are static, so the cell instance arrives as the bindable object and
            // must be cast back.
            var control = (ActValueTextCell)bindable;
            control.CellTitle.Text = (string)newValue;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ActValueTextCell)bindable;
            control.CellValue.Text = (string)newValue;
        }

        /// <summary>
        /// Reads and writes the property registered as CellValue, so this setter runs the same
        /// change callback as a binding does.
        /// </summary>
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
