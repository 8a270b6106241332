using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ContentProperty("DialogContentView")]
    public partial class PopupContainer : ContentView, IDisposable
    {
        /// <summary>
        /// Base for modal popups: child XAML content goes into the dialog area, and show and hide
        /// run parallel animations.
        /// </summary>
        public PopupContainer()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty OnClickOutsideProperty = BindableProperty.Create(nameof(OnClickOutside), typeof(ICommand), typeof(PopupContainer), propertyChanged: OnClickOutsidePropertyChanged);
        /// <summary>
        /// Each new command adds another background effect and earlier effects are never removed,
        /// so rebinding stacks handlers; non-command values are ignored.
        /// </summary>
        private static void OnClickOutsidePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popupContainer = bindable as PopupContainer;

            if (newValue is ICommand) popupContainer.popupContainerView.Effects.Add(new PopupContainerBackgroundEffectAction((ICommand)newValue));
        }

        private void Handle_Clicked_Outside()
        {
            if (GetValue(OnClickOutsideProperty) is ICommand onClickOutside) onClickOutside.Execute(null);
        }

        public ICommand OnClickOutside
        {
            set { SetValue(OnClickOutsideProperty, value); }
        }

        public void ShowDialog()
        {
            // Starts the animations and returns at once; nothing waits for them to finish.
            ShowDialogAnimation(popupContainerDialog, popupContainerBackground);
        }
        public void HideDialog()
        {
            HideDialogAnimation(popupContainerDialog, popupContainerBackground);
        }

        /// <summary>
        /// The ContentProperty attribute names DialogContentView, which does not match this
        /// property's name DialogContent.
        /// </summary>
        public static readonly BindableProperty DialogContentProperty = BindableProperty.Create(nameof(DialogContent), typeof(View), typeof(PopupContainer), propertyChanged: DialogContentPropertyChanged);
        private static void DialogContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((PopupContainer)bindable).popupContainerDialog.Content = (View)newValue;
        }

        public View DialogContent
        {
            set { SetValue(DialogContentProperty, value); }
        }

        /// <summary>
        /// Start state: 300 below, transparent, scaled to 0.9; all four tweens run together for 300
        /// ms while the backdrop fades over 500 ms.
        /// </summary>
        private void ShowDialogAnimation(VisualElement dialog, VisualElement bg)
        {
            dialog.TranslationY = 300;
            dialog.Opacity = 0;
            dialog.AnchorY = 0;
            bg.Opacity = 0;

            dialog.ScaleTo(0.9, 0);
            dialog.FadeTo(1, 300, Easing.SinOut);
            dialog.ScaleTo(1, 300, Easing.SpringOut);
            dialog.TranslateTo(0, 0, 300, Easing.SinOut);
            // Resets the rotation left by a previous hide (60 degrees), otherwise a reopened
            // dialog would appear tilted.
            dialog.RotateTo(0, 0);
            bg.FadeTo(1, 500, Easing.SinOut);

        }

        /// <summary>
        /// Dialog leaves in 200 ms, dropping 200, growing to 1.2 and turning 60 degrees, while the
        /// backdrop keeps fading until 500 ms.
        /// </summary>
        private void HideDialogAnimation(VisualElement dialog, VisualElement bg)
        {
            dialog.FadeTo(0, 200, Easing.SinIn);
            dialog.ScaleTo(1.2, 200, Easing.SpringIn);
            dialog.TranslateTo(0, 200, 200, Easing.SinIn);
            dialog.RotateTo(60, 200);
            bg.FadeTo(0, 500, Easing.SinOut);
        }

        public static readonly BindableProperty DialogMarginProperty = BindableProperty.Create(nameof(DialogMargin), typeof(Thickness), typeof(PopupContainer), propertyChanged: DialogMarginPropertyChanged);
        private static void DialogMarginPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((PopupContainer)bindable).popupContainerDialog.Margin = (Thickness)newValue;
        }

        public Thickness DialogMargin
        {
            set { SetValue(DialogMarginProperty, value); }
        }

        /// <summary>
        /// Empty in the base so subclasses can override it to detach event handlers.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
