// Stand-in for Android.Widget layouts and simple widgets (images, progress, radio groups, scroll views, toasts).
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup { public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { } }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context, null) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { } }
    public class GridLayout : ViewGroup { public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs) { } }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void ScrollTo(int x, int y) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal int ImageResource;
        public void SetImageResource(int resId) => ImageResource = resId;
        public void SetColorFilter(Color color) { }
    }

    public class ImageButton : ImageView { public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = Clickable = true; } }

    public class ProgressBar : View
    {
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        int progress, max = 100;
        public int Max { get => max; set { max = Math.Max(0, value); progress = Math.Min(progress, max); } }
        public int Progress { get => progress; set => progress = Math.Clamp(value, 0, max); }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class CheckedChangeEventArgs : EventArgs
        {
            internal CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        CompoundButton current;
        bool protect;
        static int generated = 0x7d000000;

        // Android's RadioGroup: a child whose state changes unchecks the previous one; the listener hears the child's id.
        public override void AddView(View child)
        {
            base.AddView(child);
            if (!(child is RadioButton rb)) return;
            if (rb.Id == -1) rb.Id = generated++;
            if (rb.Checked) Track(rb);
            rb.GroupHook = Track;
        }

        void Track(CompoundButton b)
        {
            if (protect) return;
            protect = true;
            if (current != null) current.Checked = false;
            protect = false;
            current = b;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(b.Id));
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        internal string Text;
        internal ToastLength Duration;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { Text = text, Duration = duration };
        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, StandIn.Res.GetString(resId), duration);
        public void Show() => StandIn.Device.ShowToast(this);
        public void Cancel() => StandIn.Device.CancelToast(this);
    }
}
