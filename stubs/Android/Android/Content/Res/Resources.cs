// Stand-in for Android (Android.Content.Res: Resources, Theme, Configuration, TypedArray, ColorStateList,
// AssetManager): the app's resources read from its res/ files (values/*.xml for strings, colors and
// dimensions; drawable/ images; color/ selectors) on a fixed phone: 1080x1920 px, density 3, portrait.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    [Flags]
    public enum ScreenLayout
    {
        SizeUndefined = 0, SizeSmall = 1, SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4, SizeMask = 15,
        LongNo = 16, LongYes = 32, LongMask = 48,
    }

    public sealed partial class Configuration : Java.Lang.Object
    {
        // 360x640 dp: a normal, long screen.
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal | ScreenLayout.LongYes;
    }

    public partial class Resources : Java.Lang.Object
    {
        readonly Configuration _configuration = new Configuration();

        public Resources() { }

        public Configuration Configuration { get { return _configuration; } }

        public DisplayMetrics DisplayMetrics
        {
            get
            {
                // ScaledDensity equals Density here, as on a device whose font scale is 1. On
                // Android it follows the user's font-size setting.
                return new DisplayMetrics
                {
                    WidthPixels = Android.Views.Display.WidthPixels,
                    HeightPixels = Android.Views.Display.HeightPixels,
                    Density = Android.Views.Display.Density,
                    ScaledDensity = Android.Views.Display.Density,
                };
            }
        }

        // The value element of a resource id of the given type (values/*.xml); an error when missing.
        XElement ValueOf(int id, string type)
        {
            string t, name;
            bool framework;
            var value = ResourceTable.TryName(id, out t, out name, out framework) && t == type ? ResourceTable.Value(type, name) : null;
            if (value == null) throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + type + ")");
            return value;
        }

        public string GetString(int id)
        {
            string type, name;
            bool framework;
            if (ResourceTable.TryName(id, out type, out name, out framework) && type == "string")
            {
                var value = ResourceTable.Value("string", name);
                if (value != null) return ResourceTable.StringText(value);
            }
            throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
        }

        public Color GetColor(int id)
        {
            string type, name;
            bool framework;
            if (ResourceTable.TryName(id, out type, out name, out framework) && type == "color")
            {
                var value = ResourceTable.Value("color", name);
                if (value != null) return Color.ParseColor(ResourceTable.Resolve(value.Value.Trim()));
                var list = ColorStateList.Read(name);
                if (list != null) return new Color(list.DefaultColor);
            }
            throw new NotFoundException("Color resource ID #0x" + id.ToString("x"));
        }

        public ColorStateList GetColorStateList(int id)
        {
            string type, name;
            bool framework;
            if (ResourceTable.TryName(id, out type, out name, out framework) && type == "color")
                return ColorStateList.Read(name) ?? ColorStateList.ValueOf(GetColor(id));
            throw new NotFoundException("Color resource ID #0x" + id.ToString("x"));
        }

        public float GetDimension(int id) { return ResourceTable.Dimension(ResourceTable.Resolve(ValueOf(id, "dimen").Value)); }

        public int GetDimensionPixelSize(int id)
        {
            float px = GetDimension(id);
            // A negative size is also rounded by adding 0.5 here, so -2.7 px gives -2. Android
            // subtracts 0.5 for negative sizes and gives -3.
            int size = (int)(px + 0.5f);
            return size != 0 || px == 0 ? size : (px > 0 ? 1 : -1);
        }

        // A color as a ColorDrawable; an image file as a BitmapDrawable; an XML drawable paints nothing.
        public Drawable GetDrawable(int id)
        {
            string type, name;
            bool framework;
            // Framework drawables are not read here and throw NotFoundException, while Android
            // loads them.
            if (ResourceTable.TryName(id, out type, out name, out framework) && !framework)
            {
                if (type == "color") return new ColorDrawable(GetColor(id));
                var image = ReadImage(id);
                if (image != null)
                    return new BitmapDrawable(BitmapFactory.DecodeByteArray(image, 0, image.Length) ?? Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888));
                if (ResourceTable.FindFile(type, name, ".xml") != null) return new XmlDrawable(name);
            }
            throw new NotFoundException("Drawable resource ID #0x" + id.ToString("x"));
        }

        // The bytes of a drawable's image file; null when it has none.
        internal byte[] ReadImage(int id)
        {
            string type, name;
            bool framework;
            if (!ResourceTable.TryName(id, out type, out name, out framework) || framework || (type != "drawable" && type != "mipmap")) return null;
            var file = ResourceTable.FindFile(type, name, ".png", ".9.png", ".jpg", ".jpeg", ".gif", ".webp");
            return file == null ? null : System.IO.File.ReadAllBytes(file);
        }

        // "name" of type defType, or "type/name"; the framework's ("android") resources as far as the stand-in
        // numbers them. 0 when there is none.
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var n = name;
            int colon = n.IndexOf(':');
            if (colon >= 0) { defPackage = n.Substring(0, colon); n = n.Substring(colon + 1); }
            int slash = n.IndexOf('/');
            if (slash >= 0) { defType = n.Substring(0, slash); n = n.Substring(slash + 1); }
            if (defType == null) return 0;
            // Any package other than android is looked up among this app's own resources here.
            // Android would look in that package's resources instead.
            return defPackage == "android" ? ResourceTable.FrameworkIdOf(defType, n) : ResourceTable.IdOf(defType, n);
        }

        public string GetResourceEntryName(int resid) { return ResourceTable.NameOf(resid); }

        public string GetResourceTypeName(int resid)
        {
            string type, name;
            bool framework;
            if (!ResourceTable.TryName(resid, out type, out name, out framework)) throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
            return type;
        }

        public Theme NewTheme() { return new Theme(this); }

        public TypedArray ObtainAttributes(IAttributeSet set, int[] attrs) { return new TypedArray(this, set, attrs); }

        public sealed partial class Theme : Java.Lang.Object
        {
            readonly Resources _resources;
            internal Theme(Resources resources) { _resources = resources; }

            // A dimension attribute of the theme: an item the app's styles set, else AppCompat's default
            // (actionBarSize: 56dp).
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                string type, name;
                bool framework;
                // Only attributes whose value reads as a dimension resolve here, and only Data is
                // set. Android also resolves colours, references and other kinds and fills in the
                // value's type. resolveRefs is ignored here.
                if (!ResourceTable.TryName(resid, out type, out name, out framework) || type != "attr") return false;
                var value = ResourceTable.Resolve(ResourceTable.ThemeAttribute(name));
                float px;
                if (value == null || !ResourceTable.TryDimension(value, out px)) return false;
                outValue.Data = TypedValue.ComplexFromDimension(px, ComplexUnitType.Px);
                return true;
            }
        }

        public partial class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException() { }
            public NotFoundException(string name) : base(name) { }
        }
    }

    // A colour per state, from a res/color selector: the default colour is the item with no state.
    public partial class ColorStateList : Java.Lang.Object
    {
        ColorStateList(int defaultColor) { DefaultColor = defaultColor; }

        public int DefaultColor { get; private set; }

        public static ColorStateList ValueOf(Color color) { return new ColorStateList(color.ToArgb()); }

        internal static ColorStateList Read(string name)
        {
            var file = ResourceTable.FindFile("color", name, ".xml");
            if (file == null) return null;
            var items = XDocument.Load(file).Root.Elements("item").ToList();
            // When every item has a state, the last one gives the default here, whereas Android
            // takes the first. An item's alpha attribute is also ignored here.
            var plain = items.LastOrDefault(i => !i.Attributes().Any(a => a.Name.LocalName.StartsWith("state_"))) ?? items.LastOrDefault();
            var color = plain == null ? null : ResourceTable.Resolve((string)plain.Attribute(ResourceTable.AndroidNs + "color"));
            return new ColorStateList(color == null ? 0 : Color.ParseColor(color).ToArgb());
        }
    }

    // The attributes of a layout element, read through a styleable (an array of attribute ids): index i is
    // the attribute attrs[i]. A value may be a literal or a reference to a resource.
    public partial class TypedArray : Java.Lang.Object
    {
        readonly Resources _resources;
        readonly IAttributeSet _set;
        readonly int[] _attrs;

        internal TypedArray(Resources resources, IAttributeSet set, int[] attrs)
        {
            _resources = resources;
            _set = set;
            _attrs = attrs;
        }

        public int Length() { return _attrs.Length; }

        // The raw value in the element of the attribute at `index` (null when the element does not set it).
        string Raw(int index, out string attrName)
        {
            attrName = null;
            if (_set == null || index < 0 || index >= _attrs.Length) return null;
            string type, name;
            bool framework;
            if (!ResourceTable.TryName(_attrs[index], out type, out name, out framework)) return null;
            attrName = name;
            var xml = _set as XmlAttributeSet;
            if (xml != null) return xml.ValueOf(framework, framework ? char.ToLowerInvariant(name[0]) + name.Substring(1) : name);
            return _set.GetAttributeValue(framework ? ResourceTable.AndroidNs.NamespaceName : ResourceTable.AppNs.NamespaceName, name);
        }

        public bool HasValue(int index) { string n; return Raw(index, out n) != null; }

        public string GetString(int index)
        {
            string name;
            var raw = Raw(index, out name);
            return raw == null ? null : ResourceTable.Resolve(raw);
        }

        // A number, or the names of the attribute's enum/flag values (values/attrs.xml) joined with '|'.
        public int GetInt(int index, int defValue)
        {
            string name;
            var raw = Raw(index, out name);
            if (raw == null) return defValue;
            raw = ResourceTable.Resolve(raw);
            int value;
            if (int.TryParse(raw, out value)) return value;
            if (raw.StartsWith("0x") && int.TryParse(raw.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out value)) return value;
            var definition = ResourceTable.Value("attr", name);
            if (definition == null) return defValue;
            int result = 0;
            foreach (var part in raw.Split('|').Select(p => p.Trim()))
            {
                var e = definition.Elements().FirstOrDefault(x => (string)x.Attribute("name") == part);
                if (e == null) return defValue;
                var v = (string)e.Attribute("value");
                result |= v.StartsWith("0x") ? Convert.ToInt32(v.Substring(2), 16) : int.Parse(v);
            }
            return result;
        }

        public Color GetColor(int index, int defValue)
        {
            string name;
            var raw = Raw(index, out name);
            if (raw == null) return new Color(defValue);
            raw = ResourceTable.Resolve(raw);
            if (raw != null && raw.StartsWith("@color/"))
            {
                var list = ColorStateList.Read(raw.Substring("@color/".Length));
                if (list != null) return new Color(list.DefaultColor);
            }
            return Color.ParseColor(raw);
        }

        /// <summary>
        /// Recycle does nothing here. On Android the array goes back to a pool, and using it
        /// afterwards throws.
        /// </summary>
        public void Recycle() { }
    }

    // The app's assets (<AppContext.BaseDirectory>/Assets).
    public sealed partial class AssetManager : Java.Lang.Object
    {
        public AssetManager() { }

        internal static string Folder { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "Assets"); } }

        internal bool Exists(string path) { return System.IO.File.Exists(System.IO.Path.Combine(Folder, path)); }
    }
}
