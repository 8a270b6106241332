using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
	public partial class TabButton : ContentView
	{
		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
			nameof(BorderColor),
			typeof(Color),
			typeof(TabButton),
			null,
			propertyChanged: BorderColorPropertyChanged);
		/// <summary>
		/// One button of a tab strip; IsActive marks the selected tab and TabCommand runs when it
		/// is chosen.
		/// </summary>
		public TabButton()
		{
			InitializeComponent();
		}

		static void BorderColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public Color BorderColor
		{
			get
			{
				return (Color)GetValue(BorderColorProperty);
			}
			set
			{
				SetValue(BorderColorProperty, value);
			}
		}

		        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
			nameof(TextColor),
			typeof(Color),
			typeof(TabButton),
			null,
			propertyChanged: TextColorPropertyChanged);

		static void TextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public Color TextColor
		{
			get
			{
				return (Color)GetValue(TextColorProperty);
			}
			set
			{
				SetValue(TextColorProperty, value);
			}
		}

		/// <summary>
		/// A value of zero is the default, so a size should be set explicitly.
		/// </summary>
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
			nameof(FontSize),
			typeof(double),
			typeof(TabButton),
			default(double),
			propertyChanged: FontSizePropertyChanged);

		static void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public double FontSize
		{
			get
			{
				return (double)GetValue(FontSizeProperty);
			}
			set
			{
				SetValue(FontSizeProperty, value);
			}
		}

		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			nameof(Text),
			typeof(string),
			typeof(TabButton),
			null,
			propertyChanged: TextPropertyChanged);

		/// <summary>
		/// The title label is written directly on every change, not through a XAML binding, so Text
		/// and the label stay in step even when set from code.
		/// </summary>
		static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((TabButton)bindable).lbl_Title.Text = (string)newValue;
		}

		public string Text
		{
			get
			{
				return (string)GetValue(TextProperty);
			}
			set
			{
				SetValue(TextProperty, value);
			}
		}

		/// <summary>
		/// Defaults to false; the page must set exactly one button active itself, since buttons do
		/// not clear each other.
		/// </summary>
		public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(
			nameof(IsActive),
			typeof(bool),
			typeof(TabButton),
			false,
			propertyChanged: IsActivePropertyChanged);

		static void IsActivePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public bool IsActive
		{
			get
			{
				return (bool)GetValue(IsActiveProperty);
			}
			set
			{
				SetValue(IsActiveProperty, value);
			}
		}

		/// <summary>
		/// Null until bound, so a tab with no command does nothing when chosen.
		/// </summary>
		public static readonly BindableProperty TabCommandProperty = BindableProperty.Create(
			nameof(TabCommand),
			typeof(System.Windows.Input.ICommand),
			typeof(TabButton),
			default(System.Windows.Input.ICommand),
			propertyChanged: TabCommandPropertyChanged);

		static void TabCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public System.Windows.Input.ICommand TabCommand
		{
			get
			{
				return (System.Windows.Input.ICommand)GetValue(TabCommandProperty);
			}
			set
			{
				SetValue(TabCommandProperty, value);
			}
		}
	}
}
