// Stand-in for Android.Graphics and Android.Graphics.Drawables: colours, typefaces and drawables, which the stand-in does not draw.
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public static implicit operator int(Color c) => c.argb;
        public static Color ParseColor(string colorString)
        {
            // Only the hex forms pass here, whereas Android's ParseColor also accepts colour names
            // such as red.
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9))
                throw new Java.Lang.IllegalArgumentException("Unknown color");
            return new Color(StandIn.Res.ParseColor(colorString));
        }
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Transparent => new Color(0);
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, BoldItalic = 3 }

    // The font file is not needed: the stand-in draws no text.
    public class Typeface : Java.Lang.Object { public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(); }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal Drawable() { }
        public int Alpha { get; set; } = 255;
    }

    /// <summary>
    /// The colour is discarded, whereas Android's ColorDrawable keeps it.
    /// </summary>
    public class ColorDrawable : Drawable { public ColorDrawable(Color color) { } }
}

namespace Android.Graphics.Pdf { public static class StandInNamespace { } }
