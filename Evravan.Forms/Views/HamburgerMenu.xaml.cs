/*
 * A content view that passes its LeftSwipeCommand on to two swipe effects declared in its XAML.
 * Setting or binding the property runs the change callback, which gives the new command to both
 * effects.
 */
using System.Windows.Input;
using Prism.Behaviors;
using Evravan.Forms.Styles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HamburgerMenu : ContentView
    {
        public static readonly BindableProperty LeftSwipeCommandProperty =
            BindableProperty.Create("LeftSwipeCommand", typeof(ICommand),
                                       typeof(HamburgerMenu), default(ICommand),
                                       defaultBindingMode: BindingMode.TwoWay,
                                       propertyChanged: LeftSwipeCommandPropertyChanged);


        public HamburgerMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on each change of value, including a change to null, so both effects keep the same
        /// command as the property. It uses the named effects, which InitializeComponent creates in
        /// the constructor.
        /// </summary>
        private static void LeftSwipeCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = (HamburgerMenu)bindable;
            instance.HamburgerSwipeEffect1.LeftSwipeCommand = (ICommand)newValue;
            instance.HamburgerSwipeEffect2.LeftSwipeCommand = (ICommand)newValue;
        }

        public ICommand LeftSwipeCommand
        {
            get { return (ICommand)GetValue(LeftSwipeCommandProperty); }
            set { SetValue(LeftSwipeCommandProperty, value); }
        }
    }
}
