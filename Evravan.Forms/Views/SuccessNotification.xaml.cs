/*
 * A Xamarin.Forms view for a success notification, exposing a title, a description and two
 * commands as bindable properties. Each property has a propertyChanged callback that copies the
 * new value straight onto a named element from the XAML: TitleLabel, DescriptionLabel,
 * TappedNotification or TappedClose. Bindings and setters therefore reach the visual elements only
 * through these callbacks, not through XAML bindings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SuccessNotification : ContentView, INotificationView  {
		public SuccessNotification() {
			// Creates the named XAML elements that every propertyChanged callback writes to, so it
			// must run before any property value reaches them.
			InitializeComponent();
		}
		
		/// <summary>
		/// The default is null, and Xamarin.Forms calls propertyChanged only when the value
		/// actually changes, so setting or binding null at first leaves TitleLabel untouched.
		/// OneWay carries values from the source into the view only.
		/// </summary>
		public static readonly BindableProperty TitleProperty =
			BindableProperty.Create(
				propertyName: "Title",
				returnType: typeof(string),
				declaringType: typeof(SuccessNotification),
				defaultValue: null,
				defaultBindingMode: BindingMode.OneWay,
				validateValue: null,
				propertyChanged: TitlePropertyChanged,
				propertyChanging: null,
				coerceValue: null,
				defaultValueCreator: null);


		public static readonly BindableProperty DescriptionProperty =
			BindableProperty.Create(
				propertyName: "Description",
				returnType: typeof(string),
				declaringType: typeof(SuccessNotification),
				defaultValue: null,
				defaultBindingMode: BindingMode.OneWay,
				validateValue: null,
				propertyChanged: DescriptionPropertyChanged,
				propertyChanging: null,
				coerceValue: null,
				defaultValueCreator: null);

		/// <summary>
		/// A command bound here is not run by this class; its callback only hands it to
		/// TappedNotification.
		/// </summary>
		public static readonly BindableProperty NotificationTappedCommandProperty =
			BindableProperty.Create(
				propertyName: "NotificationTappedCommand",
				returnType: typeof(System.Windows.Input.ICommand),
				declaringType: typeof(SuccessNotification),
				defaultValue: null,
				defaultBindingMode: BindingMode.OneWay,
				validateValue: null,
				propertyChanged: NotificationTappedCommandPropertyChanged,
				propertyChanging: null,
				coerceValue: null,
				defaultValueCreator: null);

		public static readonly BindableProperty CloseTappedCommandProperty =
			BindableProperty.Create(
				propertyName: "CloseTappedCommand",
				returnType: typeof(System.Windows.Input.ICommand),
				declaringType: typeof(SuccessNotification),
				defaultValue: null,
				defaultBindingMode: BindingMode.OneWay,
				validateValue: null,
				propertyChanged: CloseTappedCommandPropertyChanged,
				propertyChanging: null,
				coerceValue: null,
				defaultValueCreator: null);
		private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue) {
			var ctrl = (SuccessNotification)bindable;
			// For example, Title = "Saved" stores the value and then sets TitleLabel.Text to
			// "Saved". Setting null later clears the label's text.
			ctrl.TitleLabel.Text = (string)newValue;
		}

		/// <summary>
		/// Goes through GetValue and SetValue, so setting it from code triggers the same callback
		/// as a binding does.
		/// </summary>
		public string Title {
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty,value); }
		}

		private static void DescriptionPropertyChanged(BindableObject bindable, object oldValue, object newValue) {
			var ctrl = (SuccessNotification)bindable;
			ctrl.DescriptionLabel.Text = (string)newValue;
		}

		public string Description {
			get { return (string)GetValue(DescriptionProperty); }
			set { SetValue(DescriptionProperty, value); }
		}

		private static void NotificationTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue) {
			var ctrl = (SuccessNotification)bindable;
			ctrl.TappedNotification.Command = (System.Windows.Input.ICommand)newValue;
		}

		public System.Windows.Input.ICommand NotificationTappedCommand {
			get { return (System.Windows.Input.ICommand)GetValue(NotificationTappedCommandProperty); }
			set { SetValue(NotificationTappedCommandProperty, value); }
		}
		private static void CloseTappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue) {
			var ctrl = (SuccessNotification)bindable;
			// Replaces any earlier command on TappedClose; with a null value, a tap on it runs no
			// command.
			ctrl.TappedClose.Command = (System.Windows.Input.ICommand)newValue;
		}

		public System.Windows.Input.ICommand CloseTappedCommand {
			get { return (System.Windows.Input.ICommand)GetValue(CloseTappedCommandProperty); }
			set { SetValue(CloseTappedCommandProperty, value); }
		}
	}
}
