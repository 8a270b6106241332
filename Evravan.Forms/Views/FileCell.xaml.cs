/*
 * A cell with a title and a delete action: two bindable properties pass each new value into the
 * XAML-defined TitleView and DeleteTapped, so bindings set on the cell reach those controls.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evravan.Forms.Styles;

namespace Evravan.Forms.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FileCell : CustomViewCell
	{
		public static readonly BindableProperty TitleProperty =
			BindableProperty.Create(nameof(Title), typeof(string),
				typeof(FileCell), null,
				propertyChanged: TitlePropertyChanged);

		/// <summary>
		/// Runs on every change of Title, including a change to null, and copies the new string
		/// into TitleView.
		/// </summary>
		static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var control = (FileCell)bindable;
			control.TitleView.Text = (string)newValue;
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public static readonly BindableProperty DeleteCommandProperty =
			BindableProperty.Create(nameof(DeleteCommand), typeof(ICommand),
				typeof(FileCell), null,
				propertyChanged: DeleteCommandPropertyChanged);

		/// <summary>
		/// Sets DeleteTapped's Command to the bound command, or to null when the binding clears it.
		/// </summary>
		static void DeleteCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var control = (FileCell)bindable;
			control.DeleteTapped.Command = (ICommand)newValue;
		}

		public ICommand DeleteCommand
		{
			get { return (ICommand)GetValue(DeleteCommandProperty); }
			set { SetValue(DeleteCommandProperty, value); }
		}

		public FileCell()
		{
			// Creates TitleView and DeleteTapped from the XAML, which both change handlers write
			// to.
			InitializeComponent();
		}
	}
}
