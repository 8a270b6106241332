/*
 * Holds a speed reading as a bindable Value that is kept inside the Minimum..Maximum range and
 * announces each change through ValueChanged. Changing either bound re-clamps the current Value
 * through the Value property, so that event can fire from a bound change too. PinLength,
 * MarkPinLength and MarkMiddle are plain bindable settings with defaults of 10, 14 and false; the
 * code here only stores them.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    public class Speedometer : View
    {
        /// <summary>
        /// Clamps value into [min, max]: with value 150, min 0 and max 100, Math.Min gives 100 and
        /// Math.Max keeps 100. If min were above max, min would win, but the validators below keep
        /// the bounds ordered.
        /// </summary>
        static double Coerce(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(value, max));
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// A new Minimum above the current Maximum fails validation and is rejected, so to move the
        /// range upward, raise Maximum before Minimum. Coercion pulls Value into the new range and
        /// then keeps min itself unchanged.
        /// </summary>
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(Speedometer), 0.0,
                                          validateValue: (obj, min) => (double)min <= ((Speedometer)obj).Maximum,
                                          coerceValue: (obj, min) => {
                                              var speedometer = (Speedometer)obj;
                                              speedometer.Value = Coerce(speedometer.Value, (double)min, speedometer.Maximum);
                                              return min;
                                          });

        /// <summary>
        /// Mirrors Minimum. With Value 80, setting Maximum to 50 makes the coercion set Value to
        /// 50, which raises ValueChanged.
        /// </summary>
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(Speedometer), 100.0,
                                          validateValue: (obj, max) => (double)max >= ((Speedometer)obj).Minimum,
                                          coerceValue: (obj, max) => {
                                              var speedometer = (Speedometer)obj;
                                              speedometer.Value = Coerce(speedometer.Value, speedometer.Minimum, (double)max);
                                              return max;
                                          });
      
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(Speedometer), 0.0,
                                          BindingMode.TwoWay,
                                          propertyChanged: (obj, oldValue, newValue) => {
                                              var speedometer = (Speedometer)obj;
                                              speedometer.ValueChanged?.Invoke(obj, new ValueChangedEventArgs((double)oldValue, (double)newValue));
                                          },
                                          coerceValue: (obj, value) => {
                                              var speedometer = (Speedometer)obj;
                                              return Coerce((double)value, speedometer.Minimum, speedometer.Maximum);
                                          });

        public static readonly BindableProperty PinLengthProperty =
           BindableProperty.Create(nameof(PinLength), typeof(double), typeof(Speedometer), 10.0);

        public static readonly BindableProperty MarkPinLengthProperty =
           BindableProperty.Create(nameof(MarkPinLength), typeof(double), typeof(Speedometer), 14.0);

        public static readonly BindableProperty MarkMiddleProperty =
        BindableProperty.Create(nameof(MarkMiddle), typeof(bool), typeof(Speedometer), false);
       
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

        public double PinLength
        {
            get => (double)GetValue(PinLengthProperty);
            set => SetValue(PinLengthProperty, value);
        }

        public double MarkPinLength
        {
            get => (double)GetValue(MarkPinLengthProperty);
            set => SetValue(MarkPinLengthProperty, value);
        }

        public bool MarkMiddle
        {
            get => (bool)GetValue(MarkMiddleProperty);
            set => SetValue(MarkMiddleProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }
}
