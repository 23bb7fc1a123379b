// Stand-in for Android.InputMethodServices: Keyboard reads Resources/xml/<name>.xml keys, KeyboardView passes key presses to its listener.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.InputMethodServices
{
    public class Keyboard : Java.Lang.Object
    {
        // The code of each <Key android:codes="..."> (the app's keys have one code each).
        internal readonly List<Keycode> Keys;
        public Keyboard(Context context, int xmlLayoutResId)
        {
            Keys = StandIn.Res.Xml("Xml", "xml", xmlLayoutResId).Descendants("Key").Select(k => (Keycode)(int)k.Attribute(StandIn.Res.AndroidNs + "codes")).ToList();
        }
    }

    public class KeyboardView : View
    {
        public KeyboardView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public interface IOnKeyboardActionListener { void OnKey([GeneratedEnum] Keycode primaryCode, [GeneratedEnum] Keycode[] keyCodes); }

        public Keyboard Keyboard { get; set; }
        public IOnKeyboardActionListener OnKeyboardActionListener { get; set; }
        public bool PreviewEnabled { get; set; } = true;

        // The user presses the key that types `c` ('\n' is Enter, '\b' is Del).
        internal void Press(char c)
        {
            var code = KeyEvent.CodeFor(c);
            if (!Keyboard.Keys.Contains(code)) throw new StandIn.DeviceException("the keyboard has no key for '" + (c == '\n' ? "Enter" : c.ToString()) + "'");
            OnKeyboardActionListener.OnKey(code, new[] { code });
        }
    }
}
