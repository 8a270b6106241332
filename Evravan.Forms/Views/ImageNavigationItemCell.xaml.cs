/*
 * A list cell that shows a title label and an image. Its Title and Image bindable properties are
 * pushed into the TitleView and ImageView children by property-change callbacks, not by markup
 * bindings. Those children come from InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageNavigationItemCell : CustomViewCell
    {
        /// <summary>
        /// Defaults to null. The callback runs only when the value actually changes, so the label
        /// keeps its markup text until a different title is set.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(
                nameof(Title), typeof(string),
                typeof(ImageNavigationItemCell),
                null, BindingMode.OneWay,
                propertyChanged: TitlePropertyChanged);

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ImageNavigationItemCell)bindable;
            view.TitleView.Text = (string)newValue;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(
                nameof(Image), typeof(ImageSource),
                typeof(ImageNavigationItemCell),
                null, BindingMode.OneWay,
                propertyChanged: ImagePropertyChanged);

        private static void ImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ImageNavigationItemCell)bindable;
            // A null source clears the displayed image.
            view.ImageView.Source = (ImageSource)newValue;
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public ImageNavigationItemCell()
        {
            // This builds TitleView and ImageView, which the callbacks write to.
            InitializeComponent();
        }
    }
}
