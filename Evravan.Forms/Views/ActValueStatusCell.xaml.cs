/*
 * A list cell that shows a text title and an on/off image chosen by a boolean. Each bindable
 * property's change handler writes its new value straight into the XAML elements CellTitle and
 * CellValue, so the elements are updated only when a property actually changes. The image handlers
 * recheck Value before touching CellValue, so the shown image ends up right whatever order Value,
 * OnImage and OffImage are set in.
 */
using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    public partial class ActValueStatusCell : CustomViewCell
    {
        public ActValueStatusCell()
        {
            // Must run before any property is set, since the change handlers write to the
            // CellTitle and CellValue elements it creates.
            InitializeComponent();
        }




        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(ActValueStatusCell), default(string), propertyChanged: TitlePropertyChanged);

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thisClass = (ActValueStatusCell)bindable;
            thisClass.CellTitle.Text = (string)newValue;
        }
        public string Title { 
            get { return (string)GetValue(TitleProperty); } 
            set { SetValue(TitleProperty, value); } 
        }

        public static readonly BindableProperty ValueProperty = BindableProperty.Create("CellValue", typeof(bool), typeof(ActValueStatusCell), false, propertyChanged: ValuePropertyChanged);

        private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thisClass = (ActValueStatusCell)bindable;
            // For example, Value true shows OnImage; if OnImage is still null at this point, its
            // own handler fills CellValue when it is set.
            if ((bool)newValue)
            {
                thisClass.CellValue.Source = thisClass.OnImage;
            } else
            {
                thisClass.CellValue.Source = thisClass.OffImage;
            }
        }
        public bool Value
        {
            get { return (bool)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }


        public static readonly BindableProperty OnImageProperty = BindableProperty.Create("OnImage", typeof(ImageSource), typeof(ActValueStatusCell), default(string), propertyChanged: OnImagePropertyChanged);

        private static void OnImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thisClass = (ActValueStatusCell)bindable;
            // Replaces the shown image only when it is the active one; an OnImage set while Value
            // is false waits until Value turns true.
            if(thisClass.Value) thisClass.CellValue.Source = (ImageSource)newValue;
        }
        public ImageSource OnImage
        {
            get { return (ImageSource)GetValue(OnImageProperty); }
            set { SetValue(OnImageProperty, value); }
        }



        public static readonly BindableProperty OffImageProperty = BindableProperty.Create("OffImage", typeof(ImageSource), typeof(ActValueStatusCell), default(string), propertyChanged: OffImagePropertyChanged);

        private static void OffImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thisClass = (ActValueStatusCell)bindable;
            // Value defaults to false, and setting false again raises no change, so this handler
            // is what first shows OffImage.
            if (!thisClass.Value) thisClass.CellValue.Source = (ImageSource)newValue;
        }
        public ImageSource OffImage
        {
            get { return (ImageSource)GetValue(OffImageProperty); }
            set { SetValue(OffImageProperty, value); }
        }
    }
}
