/*
 * A tab header control whose bindable properties forward each new value to a border view, a label
 * and a tap gesture. Each property's change callback pushes the value straight into the matching
 * child, so the children only reflect values that were actually changed. IsActive toggles the
 * border and dims the label, while TabCommand becomes the gesture's command that runs on tap.
 */
using System.Windows.Input;
using Evravan.Forms.Styles;
using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    public partial class TabButton : ContentView
    {
        /// <summary>
        /// The default comes from the shared style colors; the change callback copies new values
        /// onto BorderView's background, not onto a border stroke.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            nameof(BorderColor), typeof(Color), typeof(TabButton), Colors.ActionColor, BindingMode.OneWay,
            propertyChanged: BorderColorPropertyChanged);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor), typeof(Color), typeof(TabButton), Colors.NavBarTextColor, BindingMode.OneWay,
            propertyChanged: TextColorPropertyChanged);

        /// <summary>
        /// The default size is 17.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            nameof(FontSize), typeof(double), typeof(TabButton), 17d, BindingMode.OneWay,
            propertyChanged: FontSizePropertyChanged);

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(TabButton), null, BindingMode.OneWay,
            propertyChanged: TextPropertyChanged);

        /// <summary>
        /// The default false does not invoke the callback when the control is created, so the
        /// initial border visibility and label opacity come from the markup until IsActive is first
        /// changed.
        /// </summary>
        public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(
            nameof(IsActive), typeof(bool), typeof(TabButton), false, BindingMode.OneWay,
            propertyChanged: IsActivePropertyChanged);

        public static readonly BindableProperty TabCommandProperty = BindableProperty.Create(
            nameof(TabCommand), typeof(ICommand), typeof(TabButton), null, BindingMode.OneWay,
            propertyChanged: TabCommandPropertyChanged);

        public TabButton()
        {
            // BorderView, LabelView and TabGesture are created here, so the change callbacks can
            // only touch them after construction.
            InitializeComponent();
        }

        private static void BorderColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast holds because these properties are declared with TabButton as their owner
            // type.
            var tabButton = (TabButton)bindable;
            tabButton.BorderView.BackgroundColor = (Color)newValue;
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        private static void TextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tabButton = (TabButton)bindable;
            tabButton.LabelView.TextColor = (Color)newValue;
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        private static void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tabButton = (TabButton)bindable;
            tabButton.LabelView.FontSize = (double)newValue;
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tabButton = (TabButton)bindable;
            // A null Text is passed through to the label unchanged.
            tabButton.LabelView.Text = (string)newValue;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void IsActivePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tabButton = (TabButton)bindable;
            // true shows the border and gives the label full opacity; false hides the border and
            // halves the label opacity to 0.5.
            if ((bool)newValue)
            {
                tabButton.BorderView.IsVisible = true;
                tabButton.LabelView.Opacity = 1d;
            }
            else
            {
                tabButton.BorderView.IsVisible = false;
                tabButton.LabelView.Opacity = 0.5;
            }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Setting an equal value does not call this, so an unchanged command is not reassigned.
        /// </summary>
        private static void TabCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tabButton = (TabButton)bindable;
            // A null value leaves the gesture with no command, so a tap then does nothing.
            tabButton.TabGesture.Command = (ICommand)newValue;
        }

        public ICommand TabCommand
        {
            get { return (ICommand)GetValue(TabCommandProperty); }
            set { SetValue(TabCommandProperty, value); }
        }
    }
}
