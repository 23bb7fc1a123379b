/*
 * Shows button text in the Roboto-Medium typeface, loaded from the app's assets when the button is
 * inflated from layout attributes.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace MileLia.Droid.CustomFonts
{
    public class RobotoBoldButton : Button
    {
        public RobotoBoldButton(Context context) : base(context)
        {
        }

        /// <summary>
        /// Both attribute constructors, which layout inflation uses, apply the typeface. The
        /// context-only and JNI-handle constructors keep the default font.
        /// </summary>
        public RobotoBoldButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public RobotoBoldButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context, attrs);
        }

        protected RobotoBoldButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Creates a new Typeface from the asset path for each instance and applies it with normal
        /// style.
        /// </summary>
        private void Initialize(Context context, IAttributeSet attrs)
        {
            Typeface typeface = Typeface.CreateFromAsset(context.Assets, "Fonts/Roboto-Medium.ttf");
            this.SetTypeface(typeface, TypefaceStyle.Normal);
        }
    }
}
