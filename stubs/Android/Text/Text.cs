// Stand-in for Android.Text, Android.Text.Style and Android.Text.Method: spannable text, input filters, watchers.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence { }
    public interface ISpannable : ISpanned { }
    public interface IEditable : ISpannable { }

    [Flags] public enum SpanTypes { ExclusiveExclusive = 33 }
    [Flags] public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, MaskClass = 15, NumberFlagDecimal = 0x2000 }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string text;
        internal readonly List<(Java.Lang.Object what, int start, int end)> Spans = new List<(Java.Lang.Object, int, int)>();
        public SpannableString(string source) { text = source ?? ""; }
        /// <summary>
        /// The flags are not stored, so any span flags act alike here, unlike Android, which keeps
        /// each span's flags.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > text.Length || start > end) throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
            Spans.Add((what, start, end));
        }
        public char CharAt(int index) => text[index];
        public int Length() => text.Length;
        public override string ToString() => text;
    }

    // The editable text handed to ITextWatcher.AfterTextChanged.
    sealed class EditableText : SpannableString, IEditable { public EditableText(string text) : base(text) { } }

    public interface IInputFilter
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        readonly int max;
        public InputFilterLengthFilter(int max) { this.max = max; }
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            int keep = max - (dest.Length() - (dend - dstart));
            if (keep <= 0) return new Java.Lang.String("");
            if (keep >= end - start) return null;
            // Unlike Android's LengthFilter, this returns a plain string without the source's
            // spans and does not step back to avoid cutting a surrogate pair in two.
            return new Java.Lang.String(source.ToString().Substring(start, keep));
        }
    }

    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs { }
}

namespace Android.Text.Style
{
    // Styles are not drawn by the stand-in; a clickable span is clicked through its text view.
    public class ForegroundColorSpan : Java.Lang.Object { public ForegroundColorSpan(int color) { } }
    public class AbsoluteSizeSpan : Java.Lang.Object { public AbsoluteSizeSpan(int size, bool dip = false) { } }
    public class StyleSpan : Java.Lang.Object { public StyleSpan(TypefaceStyle style) { } }
    public abstract class ClickableSpan : Java.Lang.Object { public abstract void OnClick(View widget); }
    // A link of a resource string: a click views its URL in another app.
    internal sealed class URLSpan : ClickableSpan
    {
        readonly string url;
        public URLSpan(string url) { this.url = url; }
        /// <summary>
        /// Unlike Android's URLSpan, no extra naming the calling app is added, and a failure to
        /// start the activity is not caught.
        /// </summary>
        public override void OnClick(View widget) => widget.Context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(url)));
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }
    public interface IKeyListener { }
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
    public class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        readonly string accepted;
        DigitsKeyListener(string accepted) { this.accepted = accepted; }
        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted);
        internal bool Accepts(char c) => accepted.IndexOf(c) >= 0;
    }
}

namespace Android.Text.Format { public static class StandInNamespace { } }
