// Stand-in for Android.Widget text views: TextView keeps its text, runs input filters and text watchers as Android does, EditText edits at the cursor.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public class TextView : View
    {
        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        string text = "";
        SpannableString spannable;
        internal int Cursor;
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        IInputFilter[] filters = new IInputFilter[0];
        InputTypes inputType;

        public string Text { get => text; set => SetText(value, BufferType.Normal); }
        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }
        IMovementMethod movementMethod;
        // As on Android, a movement method makes the text view focusable and clickable, so it takes the touch.
        public IMovementMethod MovementMethod { get => movementMethod; set { movementMethod = value; if (value != null) Focusable = Clickable = true; } }
        public bool ShowSoftInputOnFocus { get; set; } = true;
        public float TextSize { get; set; }
        public int Length() => text.Length;

        public InputTypes InputType
        {
            get => inputType;
            set
            {
                inputType = value;
                KeyListener = (value & InputTypes.MaskClass) == InputTypes.ClassNumber
                    ? DigitsKeyListener.GetInstance("0123456789" + ((value & InputTypes.NumberFlagDecimal) != 0 ? "." : "")) : null;
            }
        }
        public IKeyListener KeyListener { get; set; }

        public void SetText(string text, BufferType type) { spannable = null; Change(0, this.text.Length, text ?? "", filters, false); }
        public void SetText(ICharSequence text, BufferType type) { SetText(text?.ToString(), type); spannable = text as SpannableString; }
        public void SetText(int resid) => SetText(StandIn.Res.GetString(resid), BufferType.Normal);
        public void Append(string text) => Change(this.text.Length, this.text.Length, text ?? "", new IInputFilter[0], true);
        public void Append(ICharSequence text) => Append(text?.ToString());

        public void SetTextColor(Color color) { }
        public void SetLinkTextColor(Color color) { }
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public void SetFilters(IInputFilter[] filters) => this.filters = filters ?? new IInputFilter[0];
        public void SetCursorVisible(bool visible) { }

        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);

        sealed class ChangedImpl : Java.Lang.Object, ITextWatcher
        {
            public EventHandler<TextChangedEventArgs> Handler;
            public void AfterTextChanged(IEditable s) { }
            public void BeforeTextChanged(ICharSequence s, int start, int count, int after) { }
            public void OnTextChanged(ICharSequence s, int start, int before, int count) => Handler?.Invoke(this, new TextChangedEventArgs());
        }
        ChangedImpl changedImpl;
        public event EventHandler<TextChangedEventArgs> TextChanged { add => Listen(ref changedImpl, AddTextChangedListener).Handler += value; remove => changedImpl.Handler -= value; }

        // Replaces [start, end) with insert: filters first (as Android's Editable does), then the watchers in order.
        // A user edit leaves the cursor after the inserted text; setText leaves it at 0.
        internal void Change(int start, int end, string insert, IEnumerable<IInputFilter> useFilters, bool userEdit)
        {
            string before = text;
            foreach (var f in useFilters)
            {
                var o = f.FilterFormatted(new Java.Lang.String(insert), 0, insert.Length, new SpannableString(userEdit ? before : ""), userEdit ? start : 0, userEdit ? end : 0);
                if (o != null) insert = o.ToString();
            }
            var ws = watchers.ToList();
            foreach (var w in ws) w.BeforeTextChanged(new Java.Lang.String(before), start, end - start, insert.Length);
            text = before.Substring(0, start) + insert + before.Substring(end);
            Cursor = userEdit ? start + insert.Length : 0;
            foreach (var w in ws) w.OnTextChanged(new Java.Lang.String(text), start, end - start, insert.Length);
            foreach (var w in ws) w.AfterTextChanged(new EditableText(text));
        }

        // A key typed into this view (soft keyboard): digits and '.' insert at the cursor, Del deletes before it.
        internal bool TypeKey(KeyEvent e)
        {
            if (!(this is EditText) || !Enabled) return false;
            int at = System.Math.Min(Cursor, text.Length);
            if (e.KeyCode == Keycode.Del) { if (at > 0) Change(at - 1, at, "", new IInputFilter[0], true); return true; }
            char c = e.Char;
            if (c == '\0') return false;
            Commit(c);
            return true;
        }

        // The keyboard commits one character at the cursor (the key listener may refuse it, the filters may change it).
        internal void Commit(char c)
        {
            if (KeyListener is DigitsKeyListener d && !d.Accepts(c)) return;
            int at = System.Math.Min(Cursor, text.Length);
            Change(at, at, c.ToString(), filters, true);
        }
        // The user selects all and deletes.
        internal void ClearByUser() { if (text.Length > 0) Change(0, text.Length, "", new IInputFilter[0], true); }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up && MovementMethod is LinkMovementMethod && spannable != null && Enabled)
            {
                var span = spannable.Spans.Select(s => s.what).OfType<Android.Text.Style.ClickableSpan>().FirstOrDefault();
                if (span != null) { span.OnClick(this); return true; }
            }
            return base.OnTouchEvent(e);
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Init(); }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Init(); }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Init(); }
        void Init() { Focusable = FocusableInTouchMode = Clickable = true; InputType = InputTypes.ClassText; }

        public void SetSelection(int index)
        {
            if (index < 0 || index > Text.Length) throw new IndexOutOfRangeException("setSelection(" + index + ") out of bounds, length " + Text.Length);
            Cursor = index;
        }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Threshold { get; set; } = 2;
        public BaseAdapter Adapter { get; set; }
        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
        // The user picks row `position` of the drop-down: the text becomes that item and ItemClick is raised.
        internal void PickItem(int position)
        {
            SetText(Adapter.GetItem(position)?.ToString() ?? "", BufferType.Normal);
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(position));
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Focusable = Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = Clickable = true; }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Focusable = Clickable = true; }
    }

    public abstract class CompoundButton : Button
    {
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public interface IOnCheckedChangeListener { }
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) { }

        bool isChecked, broadcasting;
        internal Action<CompoundButton> GroupHook;
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                if (broadcasting) return;   // as Android: no re-entrant broadcast from a listener
                broadcasting = true;
                try { GroupHook?.Invoke(this); }
                finally { broadcasting = false; }
            }
        }
        public void SetButtonDrawable(int resid) { }
        public virtual void Toggle() => Checked = !Checked;
        internal override void PerformClick() { Toggle(); base.PerformClick(); }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        // A radio button is only ever checked by a click, never unchecked.
        public override void Toggle() { if (!Checked) Checked = true; }
    }
}
