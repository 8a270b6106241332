/*
 * Shows a cell with two text labels, each with a separately bound command, plus a third label for
 * an app version string. Each of the five bindable properties has a static change callback. The
 * callback casts the bindable object back to this cell and copies the new value onto one element
 * named in the XAML. The values never flow back from the cell to the source. The callbacks rely on
 * InitializeComponent having already created those named elements.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultilinkNavigationItemCell : CustomViewCell {

        /// <summary>
        /// InitializeComponent must stay first in the constructor, because it assigns the named
        /// elements that every change callback writes to. Any property set above it would reach
        /// null element fields.
        /// </summary>
        public MultilinkNavigationItemCell() {
            InitializeComponent();
        }

        /// <summary>
        /// The default is null, so the callback does not run until Title receives a value that
        /// differs from null. Until then FirstLabelElement is left untouched.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(propertyName: nameof(Title),
                                    returnType: typeof(string),
                                    declaringType: typeof(MultilinkNavigationItemCell),
                                    defaultValue: null,
                                    defaultBindingMode: BindingMode.OneWay,
                                    propertyChanged: TitlePropertyChanged);

        /// <summary>
        /// The cast to string throws if a binding supplies a non-string value. A null value is
        /// passed through and clears the label's text.
        /// </summary>
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            var control = (MultilinkNavigationItemCell)bindable;
            control.FirstLabelElement.Text = (string)newValue;
        }

        public string Title {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly BindableProperty Title2Property =
            BindableProperty.Create(propertyName: nameof(Title2),
                                    returnType: typeof(string),
                                    declaringType: typeof(MultilinkNavigationItemCell),
                                    defaultValue: null,
                                    defaultBindingMode: BindingMode.OneWay,
                                    propertyChanged: Title2PropertyChanged);

        /// <summary>
        /// This follows the same pattern as Title, but targets SecondLabelElement, so the two
        /// labels can be bound independently.
        /// </summary>
        private static void Title2PropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            var control = (MultilinkNavigationItemCell)bindable;
            control.SecondLabelElement.Text = (string)newValue;
        }

        public string Title2 {
            get { return (string)GetValue(Title2Property); }
            set { SetValue(Title2Property, value); }
        }

        public static readonly BindableProperty AppVersionProperty =
            BindableProperty.Create(propertyName: nameof(AppVersion),
                                    returnType: typeof(string),
                                    declaringType: typeof(MultilinkNavigationItemCell),
                                    defaultValue: null,
                                    defaultBindingMode: BindingMode.OneWay,
                                    propertyChanged: AppVersionPropertyChanged);

        /// <summary>
        /// This callback writes only AppVersionLabel. No command is attached to this label.
        /// </summary>
        private static void AppVersionPropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            var control = (MultilinkNavigationItemCell)bindable;
            control.AppVersionLabel.Text = (string)newValue;
        }

        public string AppVersion {
            get { return (string)GetValue(AppVersionProperty); }
            set { SetValue(AppVersionProperty, value); }
        }

        public static readonly BindableProperty LinkCommandProperty =
            BindableProperty.Create(propertyName: nameof(LinkCommand),
                                    returnType: typeof(ICommand),
                                    declaringType: typeof(MultilinkNavigationItemCell),
                                    defaultValue: null,
                                    defaultBindingMode: BindingMode.OneWay,
                                    propertyChanged: LinkCommandPropertyChanged);

        /// <summary>
        /// The new command goes straight onto the Command of FirstLabelElementTap, and oldValue is
        /// ignored. Binding null simply leaves that element with no command.
        /// </summary>
        private static void LinkCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            var control = (MultilinkNavigationItemCell)bindable;
            control.FirstLabelElementTap.Command = (ICommand)newValue;
        }

        public ICommand LinkCommand {
            get { return (ICommand)GetValue(LinkCommandProperty); }
            set { SetValue(LinkCommandProperty, value); }
        }

        public static readonly BindableProperty LinkCommand2Property =
            BindableProperty.Create(propertyName: nameof(LinkCommand2),
                                    returnType: typeof(ICommand),
                                    declaringType: typeof(MultilinkNavigationItemCell),
                                    defaultValue: null,
                                    defaultBindingMode: BindingMode.OneWay,
                                    propertyChanged: LinkCommand2PropertyChanged);

        /// <summary>
        /// This pairs with Title2 in the same way LinkCommand pairs with Title. It targets
        /// SecondLabelElementTap, so each label can run a different command.
        /// </summary>
        private static void LinkCommand2PropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            var control = (MultilinkNavigationItemCell)bindable;
            control.SecondLabelElementTap.Command = (ICommand)newValue;
        }

        public ICommand LinkCommand2 {
            get { return (ICommand)GetValue(LinkCommand2Property); }
            set { SetValue(LinkCommand2Property, value); }
        }
    }
}
