/*
 * An edit text whose input and text use the Roboto-Regular typeface from the app's assets when it
 * is created from layout attributes.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace MileLia.Droid.CustomFonts
{
    public class RobotoRegularEditText : EditText
    {
        public RobotoRegularEditText(Context context) : base(context)
        {
        }

        /// <summary>
        /// Both attribute constructors apply the typeface. The context-only and JNI-handle
        /// constructors leave the default font in place.
        /// </summary>
        public RobotoRegularEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public RobotoRegularEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context, attrs);
        }

        protected RobotoRegularEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Loads the font file into a new Typeface for each instance and sets it with normal style.
        /// </summary>
        private void Initialize(Context context, IAttributeSet attrs)
        {
            Typeface typeface = Typeface.CreateFromAsset(context.Assets, "Fonts/Roboto-Regular.ttf");
            this.SetTypeface(typeface, TypefaceStyle.Normal);
        }
    }
}
