using System;
using Xamarin.Forms;

namespace Evravan.Forms.Views
{
    /// <summary>
    /// A drawable gauge whose properties are write-only here. Rendering is done elsewhere by
    /// reading the bindable properties.
    /// </summary>
    public class Speedometer : View
    {
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(propertyName: nameof(Minimum), returnType: typeof(double), declaringType: typeof(Speedometer), defaultValue: default(double));
        public double Minimum { set { SetValue(MinimumProperty, value); } }

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(propertyName: nameof(Maximum), returnType: typeof(double), declaringType: typeof(Speedometer), defaultValue: default(double));
        public double Maximum { set { SetValue(MaximumProperty, value); } }

        public static readonly BindableProperty PinLengthProperty =
            BindableProperty.Create(propertyName: nameof(PinLength), returnType: typeof(double), declaringType: typeof(Speedometer), defaultValue: default(double));
        public double PinLength { set { SetValue(PinLengthProperty, value); } }

        public static readonly BindableProperty MarkPinLengthProperty =
            BindableProperty.Create(propertyName: nameof(MarkPinLength), returnType: typeof(double), declaringType: typeof(Speedometer), defaultValue: default(double));
        public double MarkPinLength { set { SetValue(MarkPinLengthProperty, value); } }

        /// <summary>
        /// Defaults to true, so the middle mark is shown unless it is turned off.
        /// </summary>
        public static readonly BindableProperty MarkMiddleProperty =
            BindableProperty.Create(propertyName: nameof(MarkMiddle), returnType: typeof(bool), declaringType: typeof(Speedometer), defaultValue: true); 
        public bool MarkMiddle { set { SetValue(MarkMiddleProperty, value); } }

        /// <summary>
        /// Raises ValueChanged with the old and new values on each change. Setting the same value
        /// again raises nothing.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(propertyName: nameof(Value), returnType: typeof(double), declaringType: typeof(Speedometer), defaultValue: default(double),propertyChanged:(obj,oldValue,newValue)=> (obj as Speedometer).ValueChanged?.Invoke(obj,new ValueChangedEventArgs((double)oldValue,(double)newValue)));
        public double Value { set { SetValue(ValueProperty, value); } }
    }
}
