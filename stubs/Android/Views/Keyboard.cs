// Stand-in for Android.InputMethodServices: Keyboard reads Resources/xml/<name>.xml keys, KeyboardView passes key presses to its listener.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.InputMethodServices
{
    public class Keyboard : Java.Lang.Object
    {
        internal readonly List<(Keycode[] codes, string label)> Keys = new List<(Keycode[], string)>();
        public Keyboard(Context context, int xmlLayoutResId)
        {
            var name = StandIn.Res.Name("Xml", xmlLayoutResId);
            var file = name == null ? null : StandIn.Res.File("xml", name, ".xml");
            if (file == null) throw new Android.Content.Res.Resources.NotFoundException("Keyboard resource " + (name ?? "#" + xmlLayoutResId) + " not found in Resources/xml");
            foreach (var k in StandIn.Res.Xml(file).Descendants().Where(e => e.Name.LocalName == "Key"))
            {
                var codes = ((string)k.Attribute(StandIn.Res.AndroidNs + "codes") ?? "")
                    .Split(',', StringSplitOptions.RemoveEmptyEntries)
                    .Select(c => (Keycode)int.Parse(c.Trim(), CultureInfo.InvariantCulture)).ToArray();
                Keys.Add((codes, StandIn.Res.ResolveText((string)k.Attribute(StandIn.Res.AndroidNs + "keyLabel"))));
            }
        }
    }

    public class KeyboardView : View
    {
        public KeyboardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public KeyboardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public interface IOnKeyboardActionListener
        {
            void OnKey([GeneratedEnum] Keycode primaryCode, [GeneratedEnum] Keycode[] keyCodes);
            void OnPress([GeneratedEnum] Keycode primaryCode);
            void OnRelease([GeneratedEnum] Keycode primaryCode);
            void OnText(Java.Lang.ICharSequence text);
            void SwipeDown();
            void SwipeLeft();
            void SwipeRight();
            void SwipeUp();
        }

        public Keyboard Keyboard { get; set; }
        public IOnKeyboardActionListener OnKeyboardActionListener { get; set; }
        public bool PreviewEnabled { get; set; } = true;

        // The user presses the key labelled `c` (or whose code types `c`; '\n' is Enter, '\b' is Del).
        internal void Press(char c)
        {
            var code = KeyEvent.CodeFor(c);
            var keys = Keyboard?.Keys ?? new List<(Keycode[] codes, string label)>();
            int i = keys.FindIndex(k => k.codes.Length > 0 && (k.label == c.ToString() || k.codes[0] == code));
            if (i < 0) throw new StandIn.DeviceException("the keyboard has no key for '" + (c == '\n' ? "Enter" : c.ToString()) + "'");
            var codes = keys[i].codes;
            OnKeyboardActionListener?.OnPress(codes[0]);
            OnKeyboardActionListener?.OnKey(codes[0], codes);
            OnKeyboardActionListener?.OnRelease(codes[0]);
        }
    }
}
