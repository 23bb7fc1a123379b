// Stand-in for Android.Text, Android.Text.Style and Android.Text.Method: spannable text, input filters, watchers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Views;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence { }
    public interface ISpannable : ISpanned { }
    public interface IEditable : ISpannable { }

    [Flags]
    public enum SpanTypes { ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18 }

    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, MaskClass = 15,
        NumberFlagSigned = 0x1000, NumberFlagDecimal = 0x2000,
        TextVariationEmailAddress = 0x20, TextVariationPassword = 0x80, TextVariationVisiblePassword = 0x90,
        NumberVariationPassword = 0x10, TextFlagCapSentences = 0x4000, TextFlagMultiLine = 0x20000,
    }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string text;
        internal readonly List<(Java.Lang.Object what, int start, int end)> Spans = new List<(Java.Lang.Object, int, int)>();
        public SpannableString(string source) { text = source ?? ""; }
        public SpannableString(ICharSequence source) { text = source?.ToString() ?? ""; if (source is SpannableString s) Spans.AddRange(s.Spans); }
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > text.Length || start > end) throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
            Spans.Add((what, start, end));
        }
        public int Length() => text.Length;
        public char CharAt(int index) => text[index];
        public override string ToString() => text;
    }

    // The editable text handed to ITextWatcher.AfterTextChanged.
    sealed class EditableText : Java.Lang.Object, IEditable
    {
        readonly string text;
        public EditableText(string text) { this.text = text; }
        public int Length() => text.Length;
        public char CharAt(int index) => text[index];
        public override string ToString() => text;
    }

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
            return new Java.Lang.String(source.ToString().Substring(start, keep));
        }
    }

    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount) { Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object { }
    public abstract class MetricAffectingSpan : CharacterStyle { }
    public class ForegroundColorSpan : CharacterStyle { public ForegroundColorSpan(int color) { ForegroundColor = color; } public int ForegroundColor { get; } }
    public class AbsoluteSizeSpan : MetricAffectingSpan { public AbsoluteSizeSpan(int size, bool dip = false) { Size = size; } public int Size { get; } }
    public class StyleSpan : MetricAffectingSpan { public StyleSpan(TypefaceStyle style) { Style = style; } public TypefaceStyle Style { get; } }
    public abstract class ClickableSpan : CharacterStyle { public abstract void OnClick(View widget); }
    // A link of a resource string: a click views its URL in another app.
    internal sealed class URLSpan : ClickableSpan
    {
        readonly string url;
        public URLSpan(string url) { this.url = url; }
        public override void OnClick(View widget) => widget.Context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(url)));
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }
    public interface IKeyListener { }
    public abstract class BaseMovementMethod : Java.Lang.Object, IMovementMethod { }
    public class ScrollingMovementMethod : BaseMovementMethod { }
    public class LinkMovementMethod : ScrollingMovementMethod
    {
        static LinkMovementMethod instance;
        public static IMovementMethod Instance => instance ??= new LinkMovementMethod();
    }
    public abstract class NumberKeyListener : Java.Lang.Object, IKeyListener
    {
        internal abstract bool Accepts(char c);
    }
    public class DigitsKeyListener : NumberKeyListener
    {
        readonly string accepted;
        DigitsKeyListener(string accepted) { this.accepted = accepted; }
        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted ?? "");
        internal override bool Accepts(char c) => accepted.IndexOf(c) >= 0;
    }
}

namespace Android.Text.Format { public static class StandInNamespace { } }
