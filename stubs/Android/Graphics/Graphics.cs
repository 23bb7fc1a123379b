// Stand-in for Android.Graphics and Android.Graphics.Drawables: colours, typefaces (no font file needed), drawables by resource name.
using System;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(int r, int g, int b, int a = 255) { argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff); }
        public static implicit operator int(Color c) => c.argb;
        public int ToArgb() => argb;
        public static Color ParseColor(string colorString)
        {
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9))
                throw new Java.Lang.IllegalArgumentException("Unknown color");
            return new Color(StandIn.Res.ParseColor(colorString));
        }
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Transparent => new Color(0);
        public override string ToString() => "#" + ((uint)argb).ToString("X8");
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        public string Asset { get; private set; }
        // The font file is not needed: the typeface only remembers its asset path.
        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface { Asset = path };
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual int Alpha { get; set; } = 255;
        internal string Name;
        public override string ToString() => Name ?? GetType().Name;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; Name = color.ToString(); }
        public Color Color { get; }
    }

    // A drawable resource, known by its Resource.Drawable name.
    sealed class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int id) { Id = id; Name = StandIn.Res.Name("Drawable", id) ?? StandIn.Res.Name("Mipmap", id) ?? "#" + id; }
        public int Id { get; }
    }
}

namespace Android.Graphics.Pdf { public static class StandInNamespace { } }
