using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Evravan.Forms.Droid.CustomElements
{
    /// <summary>
    /// Native view of the Speedometer: a row of PinCount pins, of which ActiveFrom to ActiveTo
    /// show the value in ActivePinColor and the others InactivePinColor; MarkMiddle gives the
    /// middle pin the longer MarkPinLength.
    /// </summary>
    public class Speedometer : View
    {
        public Speedometer(Context context) : base(context)
        {
        }

        public int PinCount { get; set; }

        public int ActiveFrom { get; set; }

        public int ActiveTo { get; set; }

        public Color ActivePinColor { get; set; }

        public Color InactivePinColor { get; set; }

        public bool MarkMiddle { get; set; }

        public float PinLength { get; set; }

        public float MarkPinLength { get; set; }
    }
}
