/*
 * Turns a fling into one of four swipe commands on the attached SwipeEffect. The axis with the
 * larger movement decides the direction, and the fling counts only when both its distance and its
 * velocity on that axis exceed 100.
 */
using Android.Content;
using Android.Views;
using Evravan.Forms.Effects;
using Evravan.Forms.ViewModels;
using Prism.Ioc;
using IOnGestureListener = Android.Views.GestureDetector.IOnGestureListener;
using SimpleOnGestureListener = Android.Views.GestureDetector.SimpleOnGestureListener;

namespace Evravan.Forms.Droid.Effects
{
    public class OnSwipeGestureListener : SimpleOnGestureListener
    {
        private const int SwipeThreshold = 100;
        private const int SwipeVelocityThreshold = 100;

        public Evravan.Forms.Effects.SwipeEffect Effect { private get; set; }
        
        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            // Distances are in pixels and velocities in pixels per second.
            var diffY = e2.GetY() - e1.GetY();
            var diffX = e2.GetX() - e1.GetX();

            // Ties go to the vertical branch. Example: dx 150, dy 40 and vx 300 run
            // RightSwipeCommand.
            if (Java.Lang.Math.Abs(diffX) > Java.Lang.Math.Abs(diffY))
            {
                if (Java.Lang.Math.Abs(diffX) > SwipeThreshold && Java.Lang.Math.Abs(velocityX) > SwipeVelocityThreshold)
                {
                    if (diffX > 0)
                    {
                        // Commands run with a null parameter; a missing effect or command is
                        // skipped.
                        Effect?.RightSwipeCommand?.Execute(null);
                    }
                    else
                    {
                        Effect?.LeftSwipeCommand?.Execute(null);
                    }
                }
            } 
            else
            {
                if (Java.Lang.Math.Abs(diffY) > SwipeThreshold && Java.Lang.Math.Abs(velocityY) > SwipeVelocityThreshold)
                {
                    if (diffY > 0)
                    { 
                        Effect?.DownSwipeCommand?.Execute(null);
                    }
                    else
                    {
                        Effect?.UpSwipeCommand?.Execute(null);
                    }
                }
            }

            // The result is the base class's, whichever command ran.
            return base.OnFling(e1, e2, velocityX, velocityY);
        }
    }
}
