/*
 * Shows a dialog over a dimmed background, sliding it up into view and back down again.
 * DialogContent and DialogMargin are copied into DialogContentView whenever they change, so
 * children declared in XAML become the dialog body. ShowDialog makes the view visible, fades the
 * background from 0 to 0.5 opacity and slides the dialog from the background's height to 0, both
 * over 200 ms. HideDialog runs the reverse and only collapses visibility once the slide has
 * finished. A tap on the background runs OnClickOutside if one is bound, otherwise it hides the
 * dialog.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evravan.Forms.Styles;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ContentProperty(nameof(DialogContent))]
    public partial class PopupContainer : ContentView, IDisposable
    {
        public PopupContainer()
        {
            InitializeComponent();
            // Starts hidden so nothing covers the page until ShowDialog is called.
            IsVisible = false;
            BackgroundTapped.Command = new Command(Handle_Clicked_Outside);
        }

        /// <summary>
        /// A bound OnClickOutside command replaces the default hide entirely, so the dialog stays
        /// open unless that command closes it.
        /// </summary>
        void Handle_Clicked_Outside()
        {
            if (OnClickOutside != null)
            {
                OnClickOutside.Execute(null);
                return;
            }
            HideDialog();
        }

        public static readonly BindableProperty OnClickOutsideProperty = BindableProperty.Create(propertyName: "OnClickOutside", returnType: typeof(ICommand), declaringType: typeof(PopupContainer), propertyChanged: OnClickOutsidePropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        static void OnClickOutsidePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public ICommand OnClickOutside
        {
            get { return (ICommand)GetValue(OnClickOutsideProperty); }
            set { SetValue(OnClickOutsideProperty, value); }
        }

        /// <summary>
        /// The slide distance is the background's current Height, e.g. with a 600-unit background
        /// the dialog moves from TranslationY 600 up to 0.
        /// </summary>
        public void ShowDialog()
        {
            ShowDialogAnimation(DialogContentView, PopUpBgLayout);
        }

        public void HideDialog()
        {
            HideDialogAnimation(DialogContentView, PopUpBgLayout);
        }

        public static readonly BindableProperty DialogContentProperty = BindableProperty.Create(propertyName: "DialogContent", returnType: typeof(View), declaringType: typeof(PopupContainer), propertyChanged: DialogContentPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        static void DialogContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (PopupContainer)bindable;
            // Each change replaces the dialog body, and a null value empties it.
            page.DialogContentView.Content = (View)newValue;
        }

        public View DialogContent
        {
            get { return (View)GetValue(DialogContentProperty); }
            set { SetValue(DialogContentProperty, value); }
        }

        void ShowDialogAnimation(VisualElement dialog, VisualElement bg)
        {
            // Placed off-screen before becoming visible, so the first drawn frame does not show
            // the dialog at its final position.
            dialog.TranslationY = bg.Height;
            IsVisible = true;

            Animation bgAnimation = OpacityAnimation(bg, 0, 0.5);
            Animation appEntryAnimation = TransLateYAnimation(dialog, bg.Height, 0);
            // Both animations tick every 16 ms for 200 ms with linear easing and run at the same
            // time.
            this.Animate("showBg", bgAnimation, 16, 200, Easing.Linear, (d, f) => { });
            this.Animate("showMenu", appEntryAnimation, 16, 200, Easing.Linear, (d, f) => { });

        }


        void HideDialogAnimation(VisualElement dialog, VisualElement bg)
        {
            Animation bgAnimation = OpacityAnimation(bg, 0.5, 0);
            Animation appEntryAnimation = TransLateYAnimation(dialog, 0, bg.Height);
            this.Animate("hideBg", bgAnimation, 16, 200, Easing.Linear, (d, f) => { });
            // Only this animation's finished callback hides the view, so the fade and slide play
            // out before it disappears.
            this.Animate("hideMenu", appEntryAnimation, 16, 200, Easing.Linear, (d, f) =>
            {
                // Leaves the dialog parked below the background, matching the start position used
                // by ShowDialogAnimation.
                dialog.TranslationY = PopUpBgLayout.Height;
                IsVisible = false;
            });


        }


        /// <summary>
        /// The Animation calls back with each interpolated value between from and to, which is
        /// written straight to the element.
        /// </summary>
        static Animation TransLateYAnimation(VisualElement element, double from, double to)
        {
            return new Animation(
                d =>
                {
                    element.TranslationY = d;
                }, from, to);
        }

        static Animation TransLateXAnimation(VisualElement element, double from, double to)
        {
            return new Animation(
                d =>
                {
                    element.TranslationX = d;
                }, from, to);
        }

        static Animation OpacityAnimation(VisualElement element, double from, double to)
        {
            return new Animation(
                d =>
                {
                    element.Opacity = d;
                }, from, to);
        }

        /// <summary>
        /// Defaults to 8 units left and right and none top and bottom.
        /// </summary>
        public static readonly BindableProperty DialogMarginProperty = BindableProperty.Create(propertyName: "DialogMargin", returnType: typeof(Thickness), declaringType: typeof(PopupContainer), defaultValue: new Thickness(8, 0, 8, 0), propertyChanged: DialogMarginPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        static void DialogMarginPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (PopupContainer)bindable;
            // The margin is applied to the inner dialog view, not to this container.
            page.DialogContentView.Margin = (Thickness)newValue;
        }

        public Thickness DialogMargin
        {
            get { return (Thickness)GetValue(DialogMarginProperty); }
            set { SetValue(DialogMarginProperty, value); }
        }

        public virtual void Dispose()
        {
        }
    }
}
