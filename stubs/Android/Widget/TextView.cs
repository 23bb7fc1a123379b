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
        internal SpannableString Spannable;
        internal int Cursor;
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        IInputFilter[] filters = new IInputFilter[0];
        InputTypes inputType;
        IKeyListener keyListener;

        public string Text { get => text; set => SetText(value, BufferType.Normal); }
        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }
        IMovementMethod movementMethod;
        // As on Android, a movement method makes the text view focusable and clickable, so it takes the touch.
        public IMovementMethod MovementMethod { get => movementMethod; set { movementMethod = value; if (value != null) Focusable = Clickable = true; } }
        public bool ShowSoftInputOnFocus { get; set; } = true;
        public float TextSize { get; set; } = 14;
        internal Typeface Typeface;
        internal Color? TextColor;
        public int Length() => text.Length;

        public InputTypes InputType
        {
            get => inputType;
            set
            {
                inputType = value;
                var cls = value & InputTypes.MaskClass;
                keyListener = cls == InputTypes.ClassNumber
                    ? DigitsKeyListener.GetInstance("0123456789" + ((value & InputTypes.NumberFlagSigned) != 0 ? "-" : "") + ((value & InputTypes.NumberFlagDecimal) != 0 ? "." : ""))
                    : cls == InputTypes.ClassPhone ? DigitsKeyListener.GetInstance("0123456789+-*#(). ") : null;
            }
        }
        public IKeyListener KeyListener { get => keyListener; set => keyListener = value; }

        public void SetText(string text, BufferType type) { Spannable = null; Change(0, this.text.Length, text ?? "", filters, false); }
        public void SetText(ICharSequence text, BufferType type) { SetText(text?.ToString(), type); Spannable = text as SpannableString; }
        public void SetText(int resid) => SetText(StandIn.Res.GetString(resid), BufferType.Normal);
        public void Append(string text) => Change(this.text.Length, this.text.Length, text ?? "", new IInputFilter[0], true);
        public void Append(ICharSequence text) => Append(text?.ToString());

        public void SetTextColor(Color color) => TextColor = color;
        public void SetLinkTextColor(Color color) { }
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetFilters(IInputFilter[] filters) => this.filters = filters ?? new IInputFilter[0];
        public void SetCursorVisible(bool visible) { }

        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);

        sealed class ChangedImpl : Java.Lang.Object, ITextWatcher
        {
            public EventHandler<TextChangedEventArgs> Handler;
            public void AfterTextChanged(IEditable s) { }
            public void BeforeTextChanged(ICharSequence s, int start, int count, int after) { }
            public void OnTextChanged(ICharSequence s, int start, int before, int count) => Handler?.Invoke(this, new TextChangedEventArgs(s.ToString(), start, before, count));
        }
        ChangedImpl changedImpl;
        public event EventHandler<TextChangedEventArgs> TextChanged
        {
            add { if (changedImpl == null) { changedImpl = new ChangedImpl(); AddTextChangedListener(changedImpl); } changedImpl.Handler += value; }
            remove { if (changedImpl != null) changedImpl.Handler -= value; }
        }

        // Replaces [start, end) with insert: filters first (as Android's Editable does), then the watchers in order.
        // A user edit leaves the cursor after the inserted text; setText leaves it at 0.
        internal void Change(int start, int end, string insert, IEnumerable<IInputFilter> useFilters, bool userEdit)
        {
            string before = text;
            if (!userEdit) { start = 0; end = before.Length; }
            foreach (var f in useFilters)
            {
                var dest = userEdit ? new SpannableString(before) : new SpannableString("");
                var o = f.FilterFormatted(new Java.Lang.String(insert), 0, insert.Length, dest, userEdit ? start : 0, userEdit ? end : 0);
                if (o != null) insert = o.ToString();
            }
            var ws = watchers.ToList();
            foreach (var w in ws) w.BeforeTextChanged(new Java.Lang.String(before), start, end - start, insert.Length);
            text = before.Substring(0, start) + insert + before.Substring(end);
            Cursor = userEdit ? start + insert.Length : 0;
            foreach (var w in ws) w.OnTextChanged(new Java.Lang.String(text), start, end - start, insert.Length);
            foreach (var w in ws) w.AfterTextChanged(new EditableText(text));
        }

        // A key typed into this view (hardware/soft keyboard): digits and letters insert at the cursor, Del deletes before it.
        internal bool TypeKey(KeyEvent e)
        {
            if (!(this is EditText) || !Enabled) return false;
            if (e.Action != KeyEventActions.Down) return true;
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
            if (keyListener is NumberKeyListener n && !n.Accepts(c)) return;
            int at = System.Math.Min(Cursor, text.Length);
            Change(at, at, c.ToString(), filters, true);
        }
        // The user selects all and deletes.
        internal void ClearByUser() { if (text.Length > 0) Change(0, text.Length, "", new IInputFilter[0], true); }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up && MovementMethod is LinkMovementMethod && Spannable != null && Enabled)
            {
                var span = Spannable.Spans.Select(s => s.what).OfType<Android.Text.Style.ClickableSpan>().FirstOrDefault();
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
        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Threshold { get; set; } = 2;
        public IListAdapter Adapter { get; set; }
        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
        // The user picks row `position` of the drop-down: the text becomes that item and ItemClick is raised.
        internal void PickItem(int position)
        {
            var item = Adapter.GetItem(position);
            SetText(item?.ToString() ?? "", BufferType.Normal);
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, this, position, Adapter.GetItemId(position)));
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

        public interface IOnCheckedChangeListener { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }

        bool isChecked, broadcasting;
        IOnCheckedChangeListener listener;
        internal Action<CompoundButton, bool> GroupHook;
        internal int ButtonDrawable;
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                if (broadcasting) return;   // as Android: no re-entrant broadcast from a listener
                broadcasting = true;
                try { listener?.OnCheckedChanged(this, value); GroupHook?.Invoke(this, value); }
                finally { broadcasting = false; }
            }
        }
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => listener = l;
        sealed class CheckedImpl : Java.Lang.Object, IOnCheckedChangeListener
        {
            public EventHandler<CheckedChangeEventArgs> Handler;
            public void OnCheckedChanged(CompoundButton b, bool c) => Handler?.Invoke(b, new CheckedChangeEventArgs(c));
        }
        CheckedImpl checkedImpl;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange
        {
            add { if (checkedImpl == null) { checkedImpl = new CheckedImpl(); listener = checkedImpl; } checkedImpl.Handler += value; }
            remove { if (checkedImpl != null) checkedImpl.Handler -= value; }
        }
        public void SetButtonDrawable(int resid) => ButtonDrawable = resid;
        public virtual void Toggle() => Checked = !Checked;
        internal override bool PerformClick() { Toggle(); return base.PerformClick(); }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        // A radio button is only ever checked by a click, never unchecked.
        public override void Toggle() { if (!Checked) Checked = true; }
    }
}
