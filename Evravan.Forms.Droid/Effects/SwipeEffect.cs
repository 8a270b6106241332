/*
 * Adds swipe detection to a Forms element by feeding its touch and generic motion events into a
 * GestureDetector. The detector's listener runs the commands of the element's shared SwipeEffect.
 * OnAttached subscribes and hands that effect to the listener; OnDetached unsubscribes and clears
 * it, so no command runs once the effect is detached.
 */
using System.Linq;
using Android.Content;
using Android.Views;
using Evravan.Forms.Droid.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("Evravan")]
[assembly: ExportEffect(typeof(SwipeEffect), "SwipeEffect")]
namespace Evravan.Forms.Droid.Effects
{
    public class SwipeEffect : PlatformEffect
    {
        private readonly GestureDetector _detector;
        private readonly OnSwipeGestureListener _listener;
        
        private Evravan.Forms.Effects.SwipeEffect _effect;

        public SwipeEffect()
        {
            _listener = new OnSwipeGestureListener();

            // The detector's context is the BootstrapActivity obtained from IoC.Get, not the
            // element's view.
            var context = IoC.Get<BootstrapActivity>();
            _detector = new GestureDetector(context, _listener);
        }

        /// <summary>
        /// Control is used when the element has a native control, otherwise Container; OnDetached
        /// picks the same target.
        /// </summary>
        protected override void OnAttached()
        {
            (Control ?? Container).Touch += Control_Touch;
            (Control ?? Container).GenericMotion += Control_GenericMotion;
            
            // Takes the first Forms SwipeEffect on the element; when there is none, the listener
            // gets null and no command runs.
            _effect = Element.Effects
                    .FirstOrDefault(x => x is Evravan.Forms.Effects.SwipeEffect) as Evravan.Forms.Effects.SwipeEffect;
            _listener.Effect = _effect;
        }
        
        protected override void OnDetached()
        {
            (Control ?? Container).Touch -= Control_Touch;
            (Control ?? Container).GenericMotion -= Control_GenericMotion;
            
            _effect = null;
            _listener.Effect = null;
        }

        private void Control_GenericMotion(object sender, global::Android.Views.View.GenericMotionEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
            // Left unhandled so the motion event still reaches other handlers.
            e.Handled = false;
        }

        private void Control_Touch(object sender, global::Android.Views.View.TouchEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
            // A view that is not clickable leaves the first event of a touch unhandled and then gets
            // none of the rest, so that event is handled here for the detector to see the fling.
            e.Handled = e.Event.Action == MotionEventActions.Down && !((global::Android.Views.View)sender).Clickable;
        }
    }
}
