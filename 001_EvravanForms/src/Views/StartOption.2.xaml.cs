using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
	public partial class StartOption : ContentView
	{
		/// <summary>
		/// Bindable so XAML pages can set or bind the entry's icon; the default is null, meaning no
		/// image until one is given.
		/// </summary>
		public static readonly BindableProperty ImageProperty = BindableProperty.Create(
			nameof(Image),
			typeof(ImageSource),
			typeof(StartOption),
			null,
			propertyChanged: ImagePropertyChanged);
		/// <summary>
		/// A start-menu entry: icon, title, a command to run, and optional borders above and below.
		/// </summary>
		public StartOption()
		{
			InitializeComponent();
		}

		static void ImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}
		
		public ImageSource Image
		{
			get
			{
				return (ImageSource)GetValue(ImageProperty);
			}
			set
			{
				SetValue(ImageProperty, value);
			}
		}

		/// <summary>
		/// Title is null until set; nothing here substitutes a fallback text.
		/// </summary>
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(
			nameof(Title),
			typeof(string),
			typeof(StartOption),
			null,
			propertyChanged: TitlePropertyChanged);

		static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public string Title
		{
			get
			{
				return (string)GetValue(TitleProperty);
			}
			set
			{
				SetValue(TitleProperty, value);
			}
		}

		/// <summary>
		/// Stays null unless a page binds a command.
		/// </summary>
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(
		nameof(Command),
		typeof(System.Windows.Input.ICommand),
		typeof(StartOption),
		default(System.Windows.Input.ICommand),
		propertyChanged: CommandPropertyChanged);

		static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public System.Windows.Input.ICommand Command
		{
			get
			{
				return (System.Windows.Input.ICommand)GetValue(CommandProperty);
			}
			set
			{
				SetValue(CommandProperty, value);
			}
		}

		/// <summary>
		/// Both border flags default to false, so an entry shows no separating lines unless asked;
		/// adjacent entries can set one each to avoid doubled lines.
		/// </summary>
		public static readonly BindableProperty TopBorderProperty = BindableProperty.Create(
			nameof(TopBorder),
			typeof(bool),
			typeof(StartOption),
			false,
			propertyChanged: TopBorderPropertyChanged);

		static void TopBorderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public bool TopBorder
		{
			get
			{
				return (bool)GetValue(TopBorderProperty);
			}
			set
			{
				SetValue(TopBorderProperty, value);
			}
		}
		public static readonly BindableProperty BottomBorderProperty = BindableProperty.Create(
					nameof(BottomBorder),
					typeof(bool),
					typeof(StartOption),
					false,
					propertyChanged: BottomBorderPropertyChanged);

		static void BottomBorderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public bool BottomBorder
		{
			get
			{
				return (bool)GetValue(BottomBorderProperty);
			}
			set
			{
				SetValue(BottomBorderProperty, value);
			}
		}
	}
}
