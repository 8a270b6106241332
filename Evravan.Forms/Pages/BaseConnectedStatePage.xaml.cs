/*
 * Hosts a page's content inside a shared layout that also carries toasts and popups. The content
 * and title image bindable properties forward each new value to the content view and custom
 * navigation bar through change callbacks. When shown, the page registers itself with
 * ICurrentPageService. Popups stack in the Popup layout, and the back button closes the newest one
 * before normal navigation.
 */
using System;
using System.Linq;
using Evravan.Forms.Services;
using Evravan.Forms.Views;
using Xamarin.Forms;

namespace Evravan.Forms.Pages
{
	public partial class BaseConnectedStatePage : BasePage, IToastPage, IPopupPage
	{
		public static readonly BindableProperty BaseConnectedStatePageContentProperty =
			BindableProperty.Create(
				nameof(BaseConnectedStatePageContent),
				typeof(View),
				typeof(BaseConnectedStatePage),
				propertyChanged: BaseConnectedStatePageContentPropertyChanged);

		public static readonly BindableProperty TitleImageProperty =
			BindableProperty.Create(
				nameof(TitleImage),
				typeof(ImageSource),
				typeof(BaseConnectedStatePage),
				propertyChanged: TitleImagePropertyChanged);

		public BaseConnectedStatePage()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			// Lets code that reads ICurrentPageService find this page while it is on screen.
			IoC.Get<ICurrentPageService>().Current = this;

			base.OnAppearing();
		}

		static void BaseConnectedStatePageContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			BaseConnectedStatePage page = (BaseConnectedStatePage)bindable;
			page.BaseConnectedStatePageContentView.Content = (View)newValue;
		}

		public View BaseConnectedStatePageContent
		{
			get => (View)GetValue(BaseConnectedStatePageContentProperty);
			set => SetValue(BaseConnectedStatePageContentProperty, value);
		}

		static void TitleImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			BaseConnectedStatePage page = (BaseConnectedStatePage)bindable;

			page.CustomNavigationBarView.TitleImage = (ImageSource)newValue;
		}

		public ImageSource TitleImage
		{
			get => (ImageSource)GetValue(TitleImageProperty);
			set => SetValue(TitleImageProperty, value);
		}

		public override void AddToast(View toast)
		{
			// Adding the same toast twice is ignored, so one view never sits twice in the layout.
			if (NotificationView.Children.Contains(toast))
				return;

			NotificationView.Children.Add(toast);
		}

		public override void RemoveToast(View toast)
		{
			if (!NotificationView.Children.Contains(toast))
				return;

			NotificationView.Children.Remove(toast);
		}

		public override void AddPopup(PopupContainer popup)
		{
			if (Popup.Children.Contains(popup))
				return;

			// The overlay is made visible before the popup is added and opened.
			Popup.IsVisible = true;
			Popup.Children.Add(popup);
			popup.ShowDialog();
		}

		public override void RemovePopup(PopupContainer popup)
		{
			if (!Popup.Children.Contains(popup))
				return;

			popup.HideDialog();
			Popup.Children.Remove(popup);

			// The overlay hides only when the last popup leaves; with two open, removing one keeps
			// it visible.
			if (!Popup.Children.Any())
				Popup.IsVisible = false;
		}

		protected override bool OnBackButtonPressed()
		{
			// With popups open, the press is consumed and only the most recently added popup, the
			// last child, is closed.
			if (!Popup.Children.Any())
				return base.OnBackButtonPressed();

			RemovePopup(Popup.Children.Last() as PopupContainer);
			return true;
		}
	}
}
