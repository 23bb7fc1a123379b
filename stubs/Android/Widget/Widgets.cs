// Stand-in for Android.Widget layouts and simple widgets (images, progress, radio groups, scroll views, toasts).
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class GridLayout : ViewGroup
    {
        public GridLayout(Context context) : base(context) { }
        public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void ScrollTo(int x, int y) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal int ImageResource;
        internal Color? ColorFilter;
        public void SetImageResource(int resId) => ImageResource = resId;
        public void SetColorFilter(Color color) => ColorFilter = color;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Focusable = Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = Clickable = true; }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        int progress, max = 100;
        public int Max { get => max; set { max = Math.Max(0, value); progress = Math.Min(progress, max); } }
        public int Progress { get => progress; set => progress = Math.Clamp(value, 0, max); }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public int CheckedRadioButtonId { get; private set; } = -1;
        bool protect;
        static int generated = 0x7d000000;

        // Android's RadioGroup: a child that becomes checked unchecks the previous one; the listener hears the new id.
        public override void AddView(View child, int index)
        {
            if (child is RadioButton rb)
            {
                if (rb.Checked) { protect = true; if (CheckedRadioButtonId != -1) SetChecked(CheckedRadioButtonId, false); protect = false; SetCheckedId(rb.Id); }
                base.AddView(child, index);
                if (rb.Id == -1) rb.Id = generated++;
                rb.GroupHook = Track;
            }
            else base.AddView(child, index);
        }

        void Track(CompoundButton b, bool isChecked)
        {
            if (protect) return;
            protect = true;
            if (CheckedRadioButtonId != -1) SetChecked(CheckedRadioButtonId, false);
            protect = false;
            SetCheckedId(b.Id);
        }
        void SetChecked(int id, bool value) { if (FindViewById(id) is RadioButton r) r.Checked = value; }
        void SetCheckedId(int id) { CheckedRadioButtonId = id; CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id)); }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        internal string Text;
        internal ToastLength Duration;
        internal Context Ctx;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { Ctx = context, Text = text, Duration = duration };
        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, StandIn.Res.GetString(resId), duration);
        public void Show() => StandIn.Device.ShowToast(this);
        public void Cancel() => StandIn.Device.CancelToast(this);
    }
}
