/*
 * Base page that hosts a slide-in hamburger menu, a toast area and a stack of popups above its
 * content. Flipping IsHamburgerMenuVisible, whether from the navigation bar's left item, a swipe
 * on the menu or a tap on the dimmed backdrop, runs the property-changed callback, which plays the
 * show or hide animations. HamburgerContent and TitleImage only forward their values into named
 * child views. The popup layer is made visible while it holds popups. The back button closes the
 * newest popup before normal back handling runs.
 */
using Evravan.Forms.Services;
using Evravan.Forms.Views;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evravan.Forms.Pages
{
    public partial class BaseHamburgerPage : BasePage
    {
        #region -- Public Properties --

        /// <summary>
        /// TwoWay lets a binding source see toggles made by the page itself. The callback fires
        /// only when the value actually changes, so setting false while already false starts no
        /// hide animation.
        /// </summary>
        public static readonly BindableProperty IsHamburgerMenuVisibleProperty =
            BindableProperty.Create(
                nameof(IsHamburgerMenuVisible), typeof(bool), typeof(BaseHamburgerPage), false, BindingMode.TwoWay,
                propertyChanged: IsHamburgerMenuVisiblePropertyChanged);
        public static readonly BindableProperty HamburgerContentProperty =
            BindableProperty.Create(
                nameof(HamburgerContent), typeof(View), typeof(BaseHamburgerPage), null,
                BindingMode.OneWay, null, HamburgerContentPropertyChanged);
        public static readonly BindableProperty TitleImageProperty =
            BindableProperty.Create(nameof(TitleImage), typeof(ImageSource), typeof(BaseHamburgerPage), null,
                BindingMode.OneWay, null, TitleImagePropertyChanged);

        #endregion

        #region -- Constructor --

        public BaseHamburgerPage()
        {
            InitializeComponent();

            // The backdrop tap only ever closes the menu. It never toggles it, so tapping outside
            // cannot reopen it.
            HamburgerMenuBackgroundViewTapped.Command = new Command(() => IsHamburgerMenuVisible = false);

            // The bar button and the swipe on the menu both toggle, so the same gesture closes the
            // menu when open and opens it when closed.
            CustomNavigationBarView.LeftItemCommand = new Command(ToggleHamburgerMenu);
            HamburgerMenuView.LeftSwipeCommand = new Command(ToggleHamburgerMenu);
        }

        #endregion

        #region -- Xamarin.Forms lifecycle --

        protected override void OnAppearing()
        {
            // Registers this page as the current one each time it appears, so returning to it from
            // another page sets it again.
            IoC.Get<ICurrentPageService>().Current = this;
            base.OnAppearing();
        }

        #endregion

        #region -- Public methods --

        public void ToggleHamburgerMenu()
        {
            IsHamburgerMenuVisible = !IsHamburgerMenuVisible;
        }

        #endregion

        #region -- Private methods --

        /// <summary>
        /// Fade and slide run together, and the root is hidden only after both finish. Hiding
        /// earlier would cut the animation off.
        /// </summary>
        private async Task HideHamburgerMenu()
        {
            // Nutze WhenAll um Animationen parallel abzuspielen
            await Task.WhenAll(HamburgerMenuBackgroundView.FadeTo(0), HamburgerMenuView.TranslateTo(-280, 0));

            // Ausblenden des Hamburgermenus
            HamburgerMenuContentRoot.IsVisible = false;
        }

        /// <summary>
        /// The root must be visible before animating, because animations on an invisible tree would
        /// not be seen. The opposite order is used in HideHamburgerMenu.
        /// </summary>
        private async Task ShowHamburgerMenu()
        {
            // Einblenden des Hamburgermenus

            HamburgerMenuContentRoot.IsVisible = true;

            await Task.Delay(100);
            // Nutze WhenAll um Animationen parallel abzuspielen
            await Task.WhenAll(HamburgerMenuBackgroundView.FadeTo(1), HamburgerMenuView.TranslateTo(0, 0));
        }

        /// <summary>
        /// Property callbacks are synchronous delegates, so this is async void. Any animation
        /// failure is caught and logged here, because nothing upstream can await or observe it.
        /// </summary>
        private static async void IsHamburgerMenuVisiblePropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            var control = (BaseHamburgerPage) bindable;
            try
            {
                if ((bool) newValue)
                    await control.ShowHamburgerMenu();
                else // Vollständiges ausblenden sorgt dafür dass die GestureRecognizer blocken falls eingeblendet
                    await control.HideHamburgerMenu();
            }
            catch (System.Exception e)
            {
                IoC.Get<ILogger>().LogError(e, "Error while setting visibility to Hambugermenu!");
            }
        }

        #endregion

        #region -- clr-properties --

        /// <summary>
        ///     Backingfield for <see cref="IsHamburgerMenuVisibleProperty" />
        /// </summary>
        public bool IsHamburgerMenuVisible
        {
            get => (bool)GetValue(IsHamburgerMenuVisibleProperty);
            set => SetValue(IsHamburgerMenuVisibleProperty, value);
        }

        private static void HamburgerContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (BaseHamburgerPage) bindable;
            // The new view replaces the hosted content outright, and a null value leaves the host
            // empty.
            control.HamburgerContentView.Content = (View)newValue;
        }

        /// <summary>
        ///     Backingfield for <see cref="HamburgerContentProperty" />
        /// </summary>
        public View HamburgerContent
        {
            get => (View)GetValue(HamburgerContentProperty);
            set => SetValue(HamburgerContentProperty, value);
        }

        private static void TitleImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (BaseHamburgerPage) bindable;
            var imageSource = (ImageSource) newValue;
            // Passes the image on unchanged, including null.
            control.CustomNavigationBarView.TitleImage = imageSource;
        }

        /// <summary>
        ///     Backingfield for <see cref="TitleImageProperty" />
        /// </summary>
        public ImageSource TitleImage
        {
            get => (ImageSource)GetValue(TitleImageProperty);
            set => SetValue(TitleImageProperty, value);
        }

        #endregion

        #region -- Base overrides --

        public override void AddToast(View toast)
        {
            // Adding a toast that is already shown does nothing, so repeated calls never duplicate
            // it.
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

        #endregion
        /// <summary>
        /// The child must provide a method for adding popups to itself
        /// </summary>
        /// <param name="popup"></param>
        public override void AddPopup(PopupContainer popup)
        {
            // The duplicate check comes before ShowDialog, so a popup that is already shown is not
            // shown a second time.
            if (Popup.Children.Contains(popup))
                return;
            // The layer is made visible before the popup is added and shown, so the dialog appears
            // on a visible host.
            Popup.IsVisible = true;
            Popup.Children.Add(popup);
            popup.ShowDialog();
        }

        /// <summary>
        /// The child must provide a method for removing popups from itself
        /// </summary>
        /// <param name="popup"></param>
        public override void RemovePopup(PopupContainer popup)
        {
            if (!Popup.Children.Contains(popup))
                return;
            popup.HideDialog();
            // Removal happens after HideDialog, and the layer hides only when this was the last
            // popup. Other stacked popups keep it visible.
            Popup.Children.Remove(popup);

            //Invisible Lauf Ausschalten falls kein Popup enthalten ist
            if(!Popup.Children.Any())
                Popup.IsVisible = false;
        }

        protected override bool OnBackButtonPressed()
        {
             // Last() is the most recently added popup. Returning true consumes the back press, so
             // base navigation runs only when no popup is open.
             if (Popup.Children.Any())
            {
                RemovePopup(Popup.Children.Last() as PopupContainer);
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
