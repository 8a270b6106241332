/*
 * A Xamarin.Forms view that wraps a speedometer element with labels for a title, the value with
 * its unit, and the minimum, maximum and midpoint. Each bindable property's change callback copies
 * the new value into the inner speedometer element, the labels declared in XAML, or both, so these
 * child controls follow the properties. Minimum and Maximum are validated against each other, and
 * either change refreshes the midpoint label. On each size allocation the label margins are
 * recomputed from the space the dial can use.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeedometerWithText : ContentView
    {
        public static readonly BindableProperty UnitProperty = BindableProperty.Create(
            nameof(Unit),
            typeof(string),
            typeof(SpeedometerWithText),
            null,
            BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (SpeedometerWithText)bindable;
                // The value label combines Value and Unit, so a change to either rebuilds the text
                // from the current other one; for example, Value 42.36 with Unit "km/h" shows
                // "42.4 km/h".
                control.ValueLabel.Text = GetValueLabelText(control.Value, newValue);
            });

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title),
            typeof(string),
            typeof(SpeedometerWithText),
            null,
            BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (SpeedometerWithText)bindable;
                control.TitleLabel.Text = (string)newValue;
            });

        /// <summary>
        /// The validator rejects a Minimum greater than the current Maximum. To move the whole
        /// range upward, set Maximum first: with the defaults 0..100, setting Minimum to 150 before
        /// Maximum fails validation.
        /// </summary>
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(
            nameof(Minimum),
            typeof(double),
            typeof(SpeedometerWithText),
            0.0,
            BindingMode.OneWay,
            validateValue: (obj, min) => (double)min <= ((SpeedometerWithText)obj).Maximum,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (SpeedometerWithText)bindable;
                control.SpeedometerElement.Minimum = (double)newValue;
                // Default double formatting is used here, so 100 shows as "100", not "100.0".
                control.MinLabel.Text = $"{newValue}";
                UpdateMiddleValue(control);
            });

        /// <summary>
        /// Mirrors Minimum: a Maximum below the current Minimum is rejected, so lower Minimum first
        /// when moving the range downward.
        /// </summary>
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(
            nameof(Maximum),
            typeof(double),
            typeof(SpeedometerWithText),
            100.0,
            BindingMode.OneWay,
            validateValue: (obj, max) => (double)max >= ((SpeedometerWithText)obj).Minimum,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (SpeedometerWithText)bindable;
                control.SpeedometerElement.Maximum = (double)newValue;
                control.MaxLabel.Text = $"{newValue}";
                UpdateMiddleValue(control);
            });

        /// <summary>
        /// The default mode is two-way, so a binding with no explicit mode can write Value back to
        /// its source.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            nameof(Value),
            typeof(double),
            typeof(SpeedometerWithText),
            0.0,
            BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (SpeedometerWithText)bindable;
                control.SpeedometerElement.Value = (double)newValue;
                control.ValueLabel.Text = GetValueLabelText(newValue, control.Unit);
            });

        public static readonly BindableProperty MarkMiddleProperty = BindableProperty.Create(
            nameof(MarkMiddle),
            typeof(bool),
            typeof(SpeedometerWithText),
            false,
            BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (SpeedometerWithText)bindable;
                control.SpeedometerElement.MarkMiddle = (bool)newValue;
            });

        public SpeedometerWithText()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The margins are set before the base call, so they are already in place when this
            // layout pass runs.
            SetMinMaxLabelMarigin();
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Because the associated labels are outside of the control bounding box. The label's marigins should be updated while there is some changes in the control size
        /// </summary>
        private void SetMinMaxLabelMarigin()
        {
            // The dial diameter is the smaller of the width and height left after the element's
            // margins. For example, 300x200 with margins of 10 on every side gives min(280, 180) =
            // 180.
            var circleDiameter = Math.Min(Width - SpeedometerElement.Margin.Left - SpeedometerElement.Margin.Right, Height - SpeedometerElement.Margin.Bottom - SpeedometerElement.Margin.Top);
            // With a diameter of 180 this gives 180 × 2.5 / 3.5 ≈ 128.6.
            var labelDistance = circleDiameter * 2.5 / 3.5;
            var pinLength = SpeedometerElement.MarkPinLength;

            // A negative top margin of the diameter plus the pin length lifts the midpoint label
            // above the dial.
            MiddleValue.Margin = new Thickness(0, (-1) * circleDiameter - pinLength, 0, 0);
            // MinLabel gets a negative left margin and MaxLabel a negative right margin, offsets
            // that mirror each other. Both are moved down by the same amount, so they sit on
            // either side of the dial's lower edge.
            MinLabel.Margin = new Thickness(labelDistance * (-1) - pinLength, labelDistance + pinLength, 0, 0);
            MaxLabel.Margin = new Thickness(0, labelDistance + pinLength, labelDistance * (-1) - pinLength, 0);
        }

        public string Unit
        {
            get => (string)GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public bool MarkMiddle
        {
            get => (bool)GetValue(MarkMiddleProperty);
            set => SetValue(MarkMiddleProperty, value);
        }

        private static string GetValueLabelText(object value, object unit)
        {
            // The "0.0" format is applied to the boxed double, so the value always shows one
            // decimal in the current culture; a null unit leaves a trailing space.
            return $"{value:0.0} {unit}";
        }

        private static void UpdateMiddleValue(SpeedometerWithText control)
        {
            // This reads the stored Minimum and Maximum, for example 0 and 5, which gives "2.5".
            control.MiddleValue.Text = $"{(control.Minimum + control.Maximum) / 2}";
        }
    }
}
