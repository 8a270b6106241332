// Stand-in for Mono.Android's Android.Views, Android.Widget and Android.Text: the native view members the renderers and effects name (compile-only; no view is drawn).
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Cancel = 3
    }

    [Flags]
    public enum GravityFlags
    {
        Right = 5,
        Center = 17
    }

    public enum TextAlignment
    {
        Center = 4
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; }

        /// <summary>
        /// Both coordinates are always 0 here, unlike Android, where GetX and GetY give the event's
        /// position in the view.
        /// </summary>
        public float GetX() => 0;

        public float GetY() => 0;
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

#pragma warning disable CS0067 // No touch or motion events reach a stand-in view.
        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<GenericMotionEventArgs> GenericMotion;
#pragma warning restore CS0067

        public Context Context { get; }

        public Resources Resources => Context?.Resources;

        public Drawable Background { get; set; }

        public bool Clickable { get; set; }

        /// <summary>
        /// The view is not laid out.
        /// </summary>
        public int Width => 0;
        public int Height => 0;

        public TextAlignment TextAlignment { get; set; }

        /// <summary>
        /// The view is in no window.
        /// </summary>
        public IBinder WindowToken => null;

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        /// <summary>
        /// No click listener is attached to a stand-in view.
        /// </summary>
        public bool CallOnClick() => false;

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class GenericMotionEventArgs : EventArgs
        {
            public GenericMotionEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }

    public abstract class ViewGroup : View
    {
        protected ViewGroup(Context context) : base(context)
        {
        }
    }

    public class GestureDetector : Java.Lang.Object
    {
        public GestureDetector(Context context, IOnGestureListener listener)
        {
        }

        /// <summary>
        /// No touch events reach the stand-in, so no gesture is recognised.
        /// </summary>
        public bool OnTouchEvent(MotionEvent e) => false;

        public interface IOnGestureListener : IJavaObject
        {
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public GravityFlags Gravity { get; set; }

        public TextUtils.TruncateAt Ellipsize { get; set; }

        /// <summary>
        /// This setter and the three below change nothing in this stub, while on Android they set
        /// the text colour, single-line mode, input type and capitalisation.
        /// </summary>
        public void SetTextColor(Color color)
        {
        }

        public void SetSingleLine()
        {
        }

        public void SetRawInputType(InputTypes type)
        {
        }

        public void SetAllCaps(bool allCaps)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassNumber = 2,
        NumberFlagDecimal = 8192
    }

    public static class TextUtils
    {
        public enum TruncateAt
        {
            End
        }
    }
}
