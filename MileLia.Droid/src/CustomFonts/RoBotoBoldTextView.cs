/*
 * A text view that draws with the Roboto-Bold typeface from the app's assets when it is created
 * from layout attributes.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace MileLia.Droid.CustomFonts
{
    public class RobotoBoldTextView : TextView
    {
        public RobotoBoldTextView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Only the two attribute constructors call Initialize. Views built in code with just a
        /// context keep the system font.
        /// </summary>
        public RobotoBoldTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public RobotoBoldTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context, attrs);
        }

        protected RobotoBoldTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Loads the asset into a new Typeface for each view and applies it with normal style.
        /// </summary>
        private void Initialize(Context context, IAttributeSet attrs)
        {
            Typeface typeface = Typeface.CreateFromAsset(context.Assets, "Fonts/Roboto-Bold.ttf");
            SetTypeface(typeface, TypefaceStyle.Normal);
        }
    }
}
