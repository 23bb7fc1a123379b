/*
 * Turns fling gestures into an upward-swipe callback on an ISwipeGestureListener. OnDown keeps the
 * latest down event so OnFling can fall back on it when no start event arrives. OnFling compares
 * distance and speed against thresholds of 100, and calls OpenActivity only for a mainly vertical
 * upward fling.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.App;
using Java.Lang;
using MileLia.Droid.Interface;

namespace MileLia.Droid
{
    public class SwipeGestureListener : Android.Views.GestureDetector.SimpleOnGestureListener
    {
        private static int SWIPE_THRESHOLD = 100;
        private static int SWIPE_VELOCITY_THRESHOLD = 100;
        private Activity activityObj = null;
        private ISwipeGestureListener _swipeListener;

        protected MotionEvent mLastOnDownEvent = null;
        public SwipeGestureListener(Activity activity, ISwipeGestureListener listener)
        {
            this.activityObj = activity;
            _swipeListener = listener;
        }
        /// <summary>
        /// Replaces the listener that later upward flings are reported to.
        /// </summary>
        public void OpenActivity(ISwipeGestureListener listener)
        {
            _swipeListener = listener;
        }

        /*
         * All gestures begin with an ACTION_DOWN, so return true
         * to continue to receive more events.
         */
        public override bool OnDown(MotionEvent e)
        {
            // Kept as the start point for OnFling when the framework passes a null first event.
            mLastOnDownEvent = e;
            return true;
        }

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            bool result = false;

            try
            {
                if (e1 == null)
                {
                    e1 = mLastOnDownEvent;
                }
                if (e1 == null || e2 == null)
                {
                    return false;
                }

                float diffY = e2.GetY() - e1.GetY();
                float diffX = e2.GetX() - e1.GetX();

                // A mainly horizontal fling past both thresholds is reported as handled but
                // triggers no callback.
                if (Java.Lang.Math.Abs(diffX) > Java.Lang.Math.Abs(diffY))
                {
                    if (Java.Lang.Math.Abs(diffX) > SWIPE_THRESHOLD
                            && Java.Lang.Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
                    {
                        result = true;
                    }
                }
                else if (Java.Lang.Math.Abs(diffY) > SWIPE_THRESHOLD
                        && Java.Lang.Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD)
                {
                    // Screen Y grows downward, so a non-positive diffY is an upward swipe.
                    // Example: a fling from y 500 to y 350 gives diffY -150, which passes the
                    // threshold and calls OpenActivity. Downward flings return true with no
                    // callback.
                    if (!(diffY > 0))
                    {
                        _swipeListener.OpenActivity();
                    }

                    result = true;
                }
            }
            catch (System.Exception exception)
            {
                string msg = exception.Message;
            }
            return result;
        }
    }
}
