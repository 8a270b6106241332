using Evravan.Forms.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
	public partial class StatusBar : ContentView
	{
		/// <summary>
		/// Holds the machine state the bar displays; null until a page binds it.
		/// </summary>
		public static readonly BindableProperty MachineStateInfoProperty = BindableProperty.Create(
			nameof(MachineStateInfo),
			typeof(MachineStateInfo),
			typeof(StatusBar),
			null,
			propertyChanged: MachineStateInfoPropertyChanged);
		/// <summary>
		/// Shows the machine state and passes taps on to TappedCommand.
		/// </summary>
		public StatusBar()
		{
			InitializeComponent();
		}

		static void MachineStateInfoPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public MachineStateInfo MachineStateInfo
		{
			get
			{
				return (MachineStateInfo)GetValue(MachineStateInfoProperty);
			}
			set
			{
				SetValue(MachineStateInfoProperty, value);
			}
		}

		/// <summary>
		/// Stays null unless bound, so the bar runs no command until one is supplied.
		/// </summary>
		public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(
		nameof(TappedCommand),
		typeof(System.Windows.Input.ICommand),
		typeof(StatusBar),
		default(System.Windows.Input.ICommand),
		propertyChanged: TappedCommandPropertyChanged);

		static void TappedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public System.Windows.Input.ICommand TappedCommand
		{
			get
			{
				return (System.Windows.Input.ICommand)GetValue(TappedCommandProperty);
			}
			set
			{
				SetValue(TappedCommandProperty, value);
			}
		}

	}
}
