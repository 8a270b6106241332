using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
	public partial class TabContent : ContentView
	{
		/// <summary>
		/// A two-sided tab area: one button text and one view per side, LeftContent and
		/// RightContent.
		/// </summary>
		public TabContent()
		{
			InitializeComponent();
		}


		void ShowLeftContent()
		{
		}

		void ShowRightContent()
		{
		}

		/// <summary>
		/// Each side is a whole View supplied by the page; both default to null, so a side shows
		/// nothing until set.
		/// </summary>
		public static readonly BindableProperty RightContentProperty = BindableProperty.Create(
			nameof(RightContent),
			typeof(View),
			typeof(TabContent),
			null,
			propertyChanged: RightContentPropertyChanged);

		static void RightContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public View RightContent
		{
			get
			{
				return (View)GetValue(RightContentProperty);
			}
			set
			{
				SetValue(RightContentProperty, value);
			}
		}

		public static readonly BindableProperty LeftContentProperty = BindableProperty.Create(
			nameof(LeftContent),
			typeof(View),
			typeof(TabContent),
			null,
			propertyChanged: LeftContentPropertyChanged);

		static void LeftContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public View LeftContent
		{
			get
			{
				return (View)GetValue(LeftContentProperty);
			}
			set
			{
				SetValue(LeftContentProperty, value);
			}
		}

		/// <summary>
		/// The button texts are independent of the content views and may be set without them.
		/// </summary>
		public static readonly BindableProperty LeftButtonTextProperty = BindableProperty.Create(
			nameof(LeftButtonText),
			typeof(string),
			typeof(TabContent),
			null,
			propertyChanged: LeftButtonTextPropertyChanged);

		static void LeftButtonTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public string LeftButtonText
		{
			get
			{
				return (string)GetValue(LeftButtonTextProperty);
			}
			set
			{
				SetValue(LeftButtonTextProperty, value);
			}
		}

		public static readonly BindableProperty RightButtonTextProperty = BindableProperty.Create(
			nameof(RightButtonText),
			typeof(string),
			typeof(TabContent),
			null,
			propertyChanged: RightButtonTextPropertyChanged);

		static void RightButtonTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{

		}

		public string RightButtonText
		{
			get
			{
				return (string)GetValue(RightButtonTextProperty);
			}
			set
			{
				SetValue(RightButtonTextProperty, value);
			}
		}
	}
}
