/*
 * A two-sided tab control that shows one of two content panels at a time. Four bindable properties
 * copy header texts and content views into the child controls LeftButton, RightButton,
 * LeftContentView and RightContentView as their values change. Each button's TabCommand calls
 * ShowLeftContent or ShowRightContent. Those methods switch the active button and the visible
 * panel together. A switch is ignored when that side is already visible or has no text or content.
 */
using System;
using Evravan.Forms.Styles;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Evravan.Forms.Views
{
    public partial class TabContent : ContentView
    {
        public TabContent()
        {
            InitializeComponent();

            // The commands are assigned after InitializeComponent because the buttons are created
            // there and would still be null before it.
            LeftButton.TabCommand = new Command(ShowLeftContent);
            RightButton.TabCommand = new Command(ShowRightContent);
        }

        void ShowLeftContent()
        {
            // Tapping the side that is already shown returns early and leaves all state unchanged.
            if (LeftContentView.IsVisible)
                return;
            
            // A side with no header text or no content cannot be selected. For example, if
            // LeftButtonText is "", tapping the left button keeps the right panel visible.
            if (String.IsNullOrEmpty(LeftButtonText) || LeftContent == null)
                return;
            
            // The active flags and panel visibility are updated together, so afterwards only the
            // left button is active and only the left panel is visible.
            LeftButton.IsActive = true;
            RightButton.IsActive = false;
            LeftContentView.IsVisible = true;
            RightContentView.IsVisible = false;
        }

        void ShowRightContent()
        {
            if (RightContentView.IsVisible)
                return;
            
            // These guards mirror ShowLeftContent's guards for the right side, using
            // RightButtonText and RightContent.
            if (String.IsNullOrEmpty(RightButtonText) || RightContent == null)
                return;
            
            LeftButton.IsActive = false;
            RightButton.IsActive = true;
            RightContentView.IsVisible = true;
            LeftContentView.IsVisible = false;
        }

        #region RightContent

        /// <summary>
        /// With OneWay as the default, values flow from a binding source into the control, and the
        /// changed callback forwards each one to the right panel.
        /// </summary>
        public static readonly BindableProperty RightContentProperty = BindableProperty.Create(
            propertyName: nameof(RightContent),
            returnType: typeof(View),
            declaringType: typeof(TabContent),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: RightContentPropertyChanged);

        static void RightContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var currentControl = (TabContent)bindable;
            // A null value empties the panel, and because RightContent is then null,
            // ShowRightContent also refuses to switch to this side.
            currentControl.RightContentView.Content = (View)newValue;
        }

        public View RightContent
        {
            set
            {
                SetValue(RightContentProperty, value);
            }
            get
            {
                return (View)GetValue(RightContentProperty);
            }
        }

        #endregion

        #region LeftContent

        public static readonly BindableProperty LeftContentProperty = BindableProperty.Create(
            propertyName: nameof(LeftContent),
            returnType: typeof(View),
            declaringType: typeof(TabContent),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: LeftContentPropertyChanged);

        static void LeftContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var currentControl = (TabContent)bindable;
            // This is the left-hand counterpart: a null value empties LeftContentView and blocks
            // ShowLeftContent.
            currentControl.LeftContentView.Content = (View)newValue;
        }

        public View LeftContent
        {
            set
            {
                SetValue(LeftContentProperty, value);
            }
            get
            {
                return (View)GetValue(LeftContentProperty);
            }
        }

        #endregion

        #region LeftButtonText

        public static readonly BindableProperty LeftButtonTextProperty = BindableProperty.Create(
            propertyName: nameof(LeftButtonText),
            returnType: typeof(String),
            declaringType: typeof(TabContent),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: LeftButtonTextPropertyChanged);

        static void LeftButtonTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var currentControl = (TabContent)bindable;
            // The text is forwarded to the left button. A null or empty value also stops
            // ShowLeftContent from selecting this side.
            currentControl.LeftButton.Text = (String)newValue;
        }

        public String LeftButtonText
        {
            set
            {
                SetValue(LeftButtonTextProperty, value);
            }
            get
            {
                return (String)GetValue(LeftButtonTextProperty);
            }
        }

        #endregion

        #region RightButtonText

        public static readonly BindableProperty RightButtonTextProperty = BindableProperty.Create(
            propertyName: nameof(RightButtonText),
            returnType: typeof(String),
            declaringType: typeof(TabContent),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: RightButtonTextPropertyChanged);

        static void RightButtonTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var currentControl = (TabContent)bindable;
            // The text is forwarded to the right button. A null or empty value also stops
            // ShowRightContent from selecting this side.
            currentControl.RightButton.Text = (String)newValue;
        }

        public String RightButtonText
        {
            set
            {
                SetValue(RightButtonTextProperty, value);
            }
            get
            {
                return (String)GetValue(RightButtonTextProperty);
            }
        }

        #endregion
    }
}
