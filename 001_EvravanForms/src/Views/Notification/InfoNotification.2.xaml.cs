using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views.Notification
{
	public partial class InfoNotification : ContentView, INotificationView
	{
		/// <summary>
		/// A dismissable info notice with a title, a description, and separate commands for tapping
		/// the body and the close control.
		/// </summary>
		public InfoNotification()
		{
			InitializeComponent();
		}

		public static readonly BindableProperty TitleProperty = BindableProperty.Create(
			nameof(Title),
			typeof(string),
			typeof(InfoNotification),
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

		public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(
			nameof(Description),
			typeof(string),
			typeof(InfoNotification),
			null,
			propertyChanged: DescriptionPropertyChanged);

		static void DescriptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public string Description
		{
			get
			{
				return (string)GetValue(DescriptionProperty);
			}
			set
			{
				SetValue(DescriptionProperty, value);
			}
		}

		/// <summary>
		/// Runs when the body is tapped; kept apart from CloseTappedCommand so dismissing does not
		/// trigger the body action.
		/// </summary>
		public static readonly BindableProperty NotificationTappedCommandProperty = BindableProperty.Create(
			nameof(NotificationTappedCommand),
			typeof(System.Windows.Input.ICommand),
			typeof(InfoNotification),
			default(System.Windows.Input.ICommand),
			propertyChanged: NotificationTappedCommandPropertyChanged);

		static void NotificationTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public System.Windows.Input.ICommand NotificationTappedCommand
		{
			get
			{
				return (System.Windows.Input.ICommand)GetValue(NotificationTappedCommandProperty);
			}
			set
			{
				SetValue(NotificationTappedCommandProperty, value);
			}
		}
		/// <summary>
		/// Null until bound, so without it the close control does nothing and the notice stays.
		/// </summary>
		public static readonly BindableProperty CloseTappedCommandProperty = BindableProperty.Create(
			nameof(CloseTappedCommand),
			typeof(System.Windows.Input.ICommand),
			typeof(InfoNotification),
			default(System.Windows.Input.ICommand),
			propertyChanged: CloseTappedCommandPropertyChanged);

		static void CloseTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public System.Windows.Input.ICommand CloseTappedCommand
		{
			get
			{
				return (System.Windows.Input.ICommand)GetValue(CloseTappedCommandProperty);
			}
			set
			{
				SetValue(CloseTappedCommandProperty, value);
			}
		}
	}
}
