/*
 * A reusable view exposing an image, a title, a tap command and two border toggles as bindable
 * properties. Each property's changed callback casts the bindable back to StartOption and copies
 * the new value straight into a named child from the XAML. The getters read the bindable store,
 * not those children. The constructor must run InitializeComponent before any value arrives, or
 * the callbacks would find the children null.
 */
using Xamarin.Forms;
using Evravan.Forms.Styles;

namespace Evravan.Forms.Views
{
    public partial class StartOption : ContentView
    {
        /// <summary>
        /// The callback runs only when the value actually changes, so the null default is never
        /// pushed to OptionImage and whatever source the XAML gives it stays until Image is set.
        /// </summary>
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image),
                                    typeof(ImageSource),
                                    typeof(StartOption),
                                    null,
                                    BindingMode.OneWay,
                                    null,
                                    ImagePropertyChanged);

        static void ImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            StartOption startOption = (StartOption)bindable;
            // A null new value clears the image.
            startOption.OptionImage.Source = (ImageSource)newValue;
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

		public static readonly BindableProperty TitleProperty =
			BindableProperty.Create(nameof(Title),
									typeof(string),
									typeof(StartOption),
									null,
									BindingMode.OneWay,
									null,
									TitlePropertyChanged);

		static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			StartOption startOption = (StartOption)bindable;
			startOption.OptionTitle.Text = (string)newValue;
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create(nameof(Command),
									typeof(System.Windows.Input.ICommand),
                                    typeof(StartOption),
									null,
									BindingMode.OneWay,
									null,
									CommandPropertyChanged);

		static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			StartOption startOption = (StartOption)bindable;
			// The bound command runs when the Tapped recognizer fires, and a null value leaves
			// taps doing nothing.
			startOption.Tapped.Command = (System.Windows.Input.ICommand)newValue;
		}

		public System.Windows.Input.ICommand Command
		{
			get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		/// <summary>
		/// A default of true means the border counts as shown, but because no change callback fires
		/// for the default, TopBorderView starts with whatever visibility the XAML declares.
		/// </summary>
		public static readonly BindableProperty TopBorderProperty =
			BindableProperty.Create(nameof(TopBorder),
									typeof(bool),
									typeof(StartOption),
									true,
									BindingMode.OneWay,
									null,
									TopBorderPropertyChanged);

		static void TopBorderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			StartOption startOption = (StartOption)bindable;
			startOption.TopBorderView.IsVisible = (bool)newValue;
		}

		public bool TopBorder
		{
			get { return (bool)GetValue(TopBorderProperty); }
			set { SetValue(TopBorderProperty, value); }
		}

		/// <summary>
		/// Works like TopBorder, so both borders can be hidden separately, for example to avoid
		/// doubled lines between stacked options.
		/// </summary>
		public static readonly BindableProperty BottomBorderProperty =
			BindableProperty.Create(nameof(BottomBorder),
									typeof(bool),
									typeof(StartOption),
									true,
									BindingMode.OneWay,
									null,
									BottomBorderPropertyChanged);

		static void BottomBorderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			StartOption startOption = (StartOption)bindable;
			startOption.BottomBorderView.IsVisible = (bool)newValue;
		}

		public bool BottomBorder
		{
			get { return (bool)GetValue(BottomBorderProperty); }
			set { SetValue(BottomBorderProperty, value); }
		}

		public StartOption()
		{
			InitializeComponent();
		}
	}
}
