/*
 * Displays one list entry as a cell with number, title, time and error elements. Each of the four
 * bindable properties can be bound from XAML or set in code. Its change callback copies the new
 * value straight into one named element, so these callbacks are the only path from data to the
 * visible controls here. IsAct differs from the three text properties: it switches the visibility
 * of two elements instead of setting text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorCell : CustomViewCell
    {
        public ErrorCell()
        {
            // Builds the named labels and frame that the change callbacks write to.
            InitializeComponent();
        }

        /// <summary>
        /// The default is null, and the callback runs only when the value actually changes, so
        /// NumberLabel keeps its XAML text until a different value arrives.
        /// </summary>
        public static readonly BindableProperty NumberProperty =
            BindableProperty.Create(propertyName: "Number",
                                    returnType: typeof(string),
                                    declaringType: typeof(ErrorCell),
                                    defaultValue: default(string),
                                    propertyChanged: NumberPropertyChanged);

        /// <summary>
        /// Static because BindableProperty callbacks receive the target object as a parameter; the
        /// cast holds because the property is declared on ErrorCell.
        /// </summary>
        static void NumberPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ErrorCell cell = (ErrorCell)bindable;
            cell.NumberLabel.Text = (string)newValue;
        }

        public string Number
        {
            get => (string)GetValue(NumberProperty);
            set => SetValue(NumberProperty, value);
        }

        /// <summary>
        /// The default is false, so binding false at the start does not run the callback; the frame
        /// and label keep their XAML visibility until IsAct really changes.
        /// </summary>
        public static readonly BindableProperty IsActProperty = BindableProperty.Create(
            propertyName: "IsAct",
            returnType: typeof(bool),
            declaringType: typeof(ErrorCell),
            defaultValue: false,
            propertyChanged: IsActPropertyChanged
        );

        static void IsActPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ErrorCell cell = (ErrorCell)bindable;
            // The frame and the error label follow one flag, so they show or hide together.
            cell.ConnectionStatusFrame.IsVisible = (bool)newValue;
            cell.ErrorLabel.IsVisible = (bool)newValue;
        }
        
        public bool IsAct
        {
            get => (bool)GetValue(IsActProperty);
            set => SetValue(IsActProperty, value);
        }

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(propertyName: "Title",
                                    returnType: typeof(string),
                                    declaringType: typeof(ErrorCell),
                                    defaultValue: default(string),
                                    propertyChanged: TitlePropertyChanged);

        static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ErrorCell cell = (ErrorCell)bindable;
            // A null value leaves the label empty.
            cell.TitleLabel.Text = (string)newValue;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create(propertyName: "Time",
                                    returnType: typeof(string),
                                    declaringType: typeof(ErrorCell),
                                    defaultValue: default(string),
                                    propertyChanged: TimePropertyChanged);

        static void TimePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ErrorCell cell = (ErrorCell)bindable;
            // The time is shown exactly as the string arrives; no formatting is done here.
            cell.TimeLabel.Text = (string)newValue;
        }

        public string Time
        {
            get => (string)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }
    }
}
