/*
 * Drives a list cell's image, title label and checkmark from three bindable properties. Each
 * property keeps its own value in the bindable store. Its static change callback copies the new
 * value onto one named XAML element, so bindings on the cell update the visuals without code in
 * the getters or setters.
 */
using Evravan.Forms.Styles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageCell : CustomViewCell
    {
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(LanguageCell), null, propertyChanged: ImagePropertyChanged);

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(LanguageCell), null, propertyChanged: TitlePropertyChanged);

        /// <summary>
        /// Defaults to false, so the change callback does not fire while Selected stays false, and
        /// the checkmark's first visibility comes from the XAML until Selected becomes true.
        /// </summary>
        public static readonly BindableProperty SelectedProperty =
            BindableProperty.Create(nameof(Selected), typeof(bool), typeof(LanguageCell), false, propertyChanged: SelectedPropertyChanged);

        public LanguageCell()
        {
            InitializeComponent();
        }

        private static void ImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var languageCell = (LanguageCell)bindable;
            // A null source clears the shown image, since null is cast and assigned as is.
            languageCell.LanguageImage.Source = (ImageSource)newValue;
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var languageCell = (LanguageCell)bindable;
            // Assigning null here clears the label text.
            languageCell.TitleLabel.Text = (string)newValue;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        private static void SelectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var languageCell = (LanguageCell)bindable;
            // Going from true back to false hides the checkmark again, so the checkmark always
            // follows Selected after its first change.
            languageCell.CheckmarkView.IsVisible = (bool)newValue;
        }

        public bool Selected
        {
            get => (bool)GetValue(SelectedProperty);
            set => SetValue(SelectedProperty, value);
        }
    }
}
