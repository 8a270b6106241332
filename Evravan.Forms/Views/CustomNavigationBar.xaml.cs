/*
 * Provides a reusable navigation bar whose bindable properties are passed on to named child
 * elements created by InitializeComponent. Each property is registered with a static change
 * callback that casts the bindable back to the bar and writes the new value to one element: text
 * for the title and device labels, visibility for the back, menu, device and title-image parts, a
 * background color for the connection indicator, and a command for the left item. The properties
 * hold no other state and do not depend on each other, so they can be set in any order. A callback
 * runs only when a value actually changes, so until a property differs from its default the
 * elements keep whatever the XAML gives them.
 */
using System.Windows.Input;
using Evravan.Forms.Styles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavigationBar : ContentView
    {
        public CustomNavigationBar()
        {
            // Creates the named child elements that every change callback writes to, so it must
            // run before any property on this bar is set.
            InitializeComponent();
        }
        /// <summary>
        /// The default is null and the callback is not invoked for the default, so the title label
        /// keeps its XAML text until Title is first set to something else.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create
        (
             propertyName: nameof(Title),
             returnType: typeof(string),
             declaringType: typeof(CustomNavigationBar),
             defaultValue: null,
             defaultBindingMode: BindingMode.OneWay,
             propertyChanged: TitlePropertyChanged
         );
        /// <summary>
        /// Copies the new title into the NavigationTitle label; a null title is passed through as
        /// null text.
        /// </summary>
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var navigationBar = (CustomNavigationBar)bindable;
            navigationBar.NavigationTitle.Text = (string)newValue;
        }
        public string Title
        {
            set
            {
                SetValue(TitleProperty, value);
            }
            get
            {
                return (string)GetValue(TitleProperty);
            }
        }
        public static readonly BindableProperty DeviceNameProperty = BindableProperty.Create
        (
             propertyName: nameof(DeviceName),
             returnType: typeof(string),
             declaringType: typeof(CustomNavigationBar),
             defaultValue: null,
             defaultBindingMode: BindingMode.OneWay,
             propertyChanged: DeviceNamePropertyChanged
         );
        /// <summary>
        /// Copies the new device name into DeviceNameLabel; like the title, a null name gives the
        /// label null text.
        /// </summary>
        private static void DeviceNamePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var navigationBar = (CustomNavigationBar)bindable;
            navigationBar.DeviceNameLabel.Text = (string)newValue;
        }
        public string DeviceName
        {
            set
            {
                SetValue(DeviceNameProperty, value);
            }
            get
            {
                return (string)GetValue(DeviceNameProperty);
            }
        }
        /// <summary>
        /// Defaults to false, so a fresh bar leaves BackImage as declared in XAML until CanGoBack
        /// is set to true.
        /// </summary>
        public static readonly BindableProperty CanGoBackProperty = BindableProperty.Create
        (
             propertyName: nameof(CanGoBack),
             returnType: typeof(bool),
             declaringType: typeof(CustomNavigationBar),
             defaultValue: false,
             defaultBindingMode: BindingMode.OneWay,
             propertyChanged: CanGoBackPropertyChanged
         );
        /// <summary>
        /// The unboxing cast is valid because the property's type is bool, so newValue is always a
        /// boxed bool and never null.
        /// </summary>
        private static void CanGoBackPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var navigationBar = (CustomNavigationBar)bindable;
            navigationBar.BackImage.IsVisible = (bool)newValue;
        }
        public bool CanGoBack
        {
            set
            {
                SetValue(CanGoBackProperty, value);
            }
            get
            {
                return (bool)GetValue(CanGoBackProperty);
            }
        }
        public static readonly BindableProperty HasHambugerProperty = BindableProperty.Create
        (
             propertyName: nameof(HasHambuger),
             returnType: typeof(bool),
             declaringType: typeof(CustomNavigationBar),
             defaultValue: false,
             defaultBindingMode: BindingMode.OneWay,
             propertyChanged: HasHambugerPropertyChanged
         );
        /// <summary>
        /// Shows or hides MenuImage. The property name is spelled HasHambuger, and bindings must
        /// use that exact spelling.
        /// </summary>
        private static void HasHambugerPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var navigationBar = (CustomNavigationBar)bindable;
            navigationBar.MenuImage.IsVisible = (bool)newValue;
        }
        public bool HasHambuger
        {
            set
            {
                SetValue(HasHambugerProperty, value);
            }
            get
            {
                return (bool)GetValue(HasHambugerProperty);
            }
        }
        public static readonly BindableProperty HasDeviceProperty = BindableProperty.Create
        (
             propertyName: nameof(HasDevice),
             returnType: typeof(bool),
             declaringType: typeof(CustomNavigationBar),
             defaultValue: false,
             defaultBindingMode: BindingMode.OneWay,
             propertyChanged: HasDevicePropertyChanged
         );
        /// <summary>
        /// Shows or hides the whole DeviceStackLayout, independently of DeviceName, so a device
        /// name can be set while its container stays hidden.
        /// </summary>
        private static void HasDevicePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var navigationBar = (CustomNavigationBar)bindable;
            navigationBar.DeviceStackLayout.IsVisible = (bool)newValue;
        }
        public bool HasDevice
        {
            set
            {
                SetValue(HasDeviceProperty, value);
            }
            get
            {
                return (bool)GetValue(HasDeviceProperty);
            }
        }
        public static readonly BindableProperty IsConnectedProperty = BindableProperty.Create
        (
             propertyName: nameof(IsConnected),
             returnType: typeof(bool),
             declaringType: typeof(CustomNavigationBar),
             defaultValue: false,
             defaultBindingMode: BindingMode.OneWay,
             propertyChanged: IsConnectedPropertyChanged
         );
        /// <summary>
        /// Maps true to Colors.Success and false to Colors.Error. Setting false on a new bar runs
        /// no callback because false is the default, so the frame keeps its XAML color until the
        /// value first changes.
        /// </summary>
        private static void IsConnectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var navigationBar = (CustomNavigationBar)bindable;
            navigationBar.ConnectionStatusFrame.BackgroundColor = ((bool)newValue) ? Colors.Success : Colors.Error;
        }
        public bool IsConnected
        {
            set
            {
                SetValue(IsConnectedProperty, value);
            }
            get
            {
                return (bool)GetValue(IsConnectedProperty);
            }
        }
        public static readonly BindableProperty LeftItemCommandProperty =
                    BindableProperty.Create(
                        propertyName: nameof(LeftItemCommand),
                        returnType: typeof(ICommand),
                        declaringType: typeof(CustomNavigationBar),
                        defaultValue: null,
                        defaultBindingMode: BindingMode.OneWay,
                        propertyChanged: LeftItemCommandPropertyChanged);
        /// <summary>
        /// Assigns the command to LeftItemTapped.Command, which is how the left item's tap reaches
        /// the bound command. A null value removes the command.
        /// </summary>
        private static void LeftItemCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var navigationBar = (CustomNavigationBar)bindable;
            navigationBar.LeftItemTapped.Command = (ICommand)newValue;
        }
        public ICommand LeftItemCommand
        {
            set
            {
                SetValue(LeftItemCommandProperty, value);
            }
            get
            {
                return (ICommand)GetValue(LeftItemCommandProperty);
            }
        }
        public static readonly BindableProperty TitleImageProperty =
                    BindableProperty.Create(
                        propertyName: nameof(TitleImage),
                        returnType: typeof(ImageSource),
                        declaringType: typeof(CustomNavigationBar),
                        defaultValue: null,
                        defaultBindingMode: BindingMode.OneWay,
                        propertyChanged: TitleImagePropertyChanged);
        /// <summary>
        /// Shows the image view only when a source is present, so a null TitleImage both clears the
        /// source and hides the view, and setting any non-null source makes it visible again.
        /// </summary>
        private static void TitleImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var navigationBar = (CustomNavigationBar)bindable;
            var imageSource = (ImageSource)newValue;
            navigationBar.TitleImageView.Source = imageSource;
            navigationBar.TitleImageView.IsVisible = imageSource != null;
        }
        public ImageSource TitleImage
        {
            set
            {
                SetValue(TitleImageProperty, value);
            }
            get
            {
                return (ImageSource)GetValue(TitleImageProperty);
            }
        }
    }
}
