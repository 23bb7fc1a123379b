/*
 * A text view that draws with the Roboto-Medium typeface from the app's assets when it is created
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
    public class RobotoMediumTextView : TextView
    {
        public RobotoMediumTextView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Only the constructors that take attributes, as used by layout inflation, apply the font.
        /// Code-built and JNI-wrapped instances keep the default.
        /// </summary>
        public RobotoMediumTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public RobotoMediumTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context, attrs);
        }

        protected RobotoMediumTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Loads the asset into a new Typeface each time a view is created and applies it with
        /// normal style.
        /// </summary>
        private void Initialize(Context context, IAttributeSet attrs)
        {
            Typeface typeface = Typeface.CreateFromAsset(context.Assets, "Fonts/Roboto-Medium.ttf");
            SetTypeface(typeface, TypefaceStyle.Normal);
        }
    }
}
