/*
 * A text view that draws with the Roboto-Regular typeface from the app's assets when it is created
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
    public class RobotoTextView : TextView
    {
        public RobotoTextView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Only the attribute constructors, used when inflating from layout, apply the typeface.
        /// Other constructors keep the system default.
        /// </summary>
        public RobotoTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public RobotoTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context, attrs);
        }

        protected RobotoTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Loads the asset into a new Typeface for each view and applies it with normal style.
        /// </summary>
        private void Initialize(Context context, IAttributeSet attrs)
        {
            Typeface typeface = Typeface.CreateFromAsset(context.Assets, "Fonts/Roboto-Regular.ttf");
            SetTypeface(typeface, TypefaceStyle.Normal);
        }
    }
}
