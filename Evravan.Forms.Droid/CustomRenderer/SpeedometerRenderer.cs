/*
 * Maps a Forms speedometer onto a native CustomElements.Speedometer with 80 pins, converting the
 * element's minimum, maximum and value into a range of active pin indexes. The native view is
 * created once, when no control exists yet, and UpdateElement then copies the range and the pin
 * lengths. Later Value changes rerun UpdateElement, while MarkMiddle changes copy only that flag.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using Android.Content;
using Evravan.Forms.Styles;
using Evravan.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Speedometer), typeof(Evravan.Forms.Droid.CustomRenderer.SpeedometerRenderer))]

namespace Evravan.Forms.Droid.CustomRenderer
{
    public class SpeedometerRenderer : ViewRenderer<Speedometer, CustomElements.Speedometer>
    {
        private const int PinCount = 80;

        public SpeedometerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Speedometer> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                var view = new CustomElements.Speedometer(Context)
                {
                    PinCount = PinCount,
                    ActivePinColor = Colors.ActionColor.ToAndroid(),
                    InactivePinColor = Colors.LightGrey.ToAndroid()
                };

                SetNativeControl(view);

                UpdateElement();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
                return;

            if (e.PropertyName == Speedometer.ValueProperty.PropertyName)
            {
                UpdateElement();
                return;
            }

            if (e.PropertyName == Speedometer.MarkMiddleProperty.PropertyName)
            {
                Control.MarkMiddle = Element.MarkMiddle;
                return;
            }
        }

        private void UpdateElement()
        {
            // Pins per unit spread the range over PinCount. For example, minimum -40 and maximum
            // 40 give a width of 80 and one pin per unit, so value 10 activates pins 40 to 50. A
            // width of zero or less leaves the control unchanged.
            var spectrumWidth = Math.Abs(Element.Minimum) + Element.Maximum;
            if (spectrumWidth <= 0) return;

            var unitLength = PinCount / spectrumWidth;

            Control.ActiveFrom = Math.Abs((int) (Element.Minimum * unitLength));
            // A negative value gives an ActiveTo below ActiveFrom.
            Control.ActiveTo = Control.ActiveFrom + (int) (Element.Value * unitLength);

            Control.MarkMiddle = Element.MarkMiddle;
            Control.PinLength = (float) Element.PinLength;
            Control.MarkPinLength = (float) Element.MarkPinLength;
        }
    }
}
