using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views.Popup
{
	public partial class PopupPasswordView : PopupContainer
	{
		/// <summary>
		/// Password popup with cancel and OK commands and two separate error flags.
		/// </summary>
		public PopupPasswordView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Null until bound, so the button runs nothing without a page command.
		/// </summary>
		public static readonly BindableProperty OnClickCancelProperty = BindableProperty.Create(
			nameof(OnClickCancel),
			typeof(System.Windows.Input.ICommand),
			typeof(PopupPasswordView),
			default(System.Windows.Input.ICommand),
			propertyChanged: OnClickCancelPropertyChanged);

		static void OnClickCancelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public System.Windows.Input.ICommand OnClickCancel
		{
			get
			{
				return (System.Windows.Input.ICommand)GetValue(OnClickCancelProperty);
			}
			set
			{
				SetValue(OnClickCancelProperty, value);
			}
		}

		public static readonly BindableProperty OnClickOKProperty = BindableProperty.Create(
			nameof(OnClickOK),
			typeof(System.Windows.Input.ICommand),
			typeof(PopupPasswordView),
			default(System.Windows.Input.ICommand),
			propertyChanged: OnClickOKPropertyChanged);

		static void OnClickOKPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public System.Windows.Input.ICommand OnClickOK
		{
			get
			{
				return (System.Windows.Input.ICommand)GetValue(OnClickOKProperty);
			}
			set
			{
				SetValue(OnClickOKProperty, value);
			}
		}

		/// <summary>
		/// Both error flags default to false, so the popup opens with no error shown; the page sets
		/// them after checking input.
		/// </summary>
		public static readonly BindableProperty IsErrorVisibleProperty = BindableProperty.Create(
			nameof(IsErrorVisible),
			typeof(bool),
			typeof(PopupPasswordView),
			false,
			propertyChanged: IsErrorVisiblePropertyChanged);

		static void IsErrorVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public bool IsErrorVisible
		{
			get
			{
				return (bool)GetValue(IsErrorVisibleProperty);
			}
			set
			{
				SetValue(IsErrorVisibleProperty, value);
			}
		}

		/// <summary>
		/// A second, independent error message flag, letting two different failures be shown
		/// separately.
		/// </summary>
		public static readonly BindableProperty IsErrorVisible2Property = BindableProperty.Create(
			nameof(IsErrorVisible2),
			typeof(bool),
			typeof(PopupPasswordView),
			false,
			propertyChanged: IsErrorVisible2PropertyChanged);

		static void IsErrorVisible2PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public bool IsErrorVisible2
		{
			get
			{
				return (bool)GetValue(IsErrorVisible2Property);
			}
			set
			{
				SetValue(IsErrorVisible2Property, value);
			}
		}
	}
}
