// Stand-in for Android (the resource table behind Android.Content.Res.Resources): resource ids and names come
// from the app's generated Resource class (found by reflection: a loaded type named Resource with a nested
// Layout), files and values from the app's resources copied next to it (<AppContext.BaseDirectory>/Resources).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    internal static class ResourceTable
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        internal static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";

        // Resource type (as in "@color/x") -> the nested class of Resource that numbers it.
        static readonly Dictionary<string, string> ClassOfType = new Dictionary<string, string>
        {
            { "anim", "Animation" }, { "animator", "Animator" }, { "array", "Array" }, { "attr", "Attribute" },
            { "bool", "Boolean" }, { "color", "Color" }, { "dimen", "Dimension" }, { "drawable", "Drawable" },
            { "id", "Id" }, { "integer", "Integer" }, { "layout", "Layout" }, { "menu", "Menu" },
            { "mipmap", "Mipmap" }, { "raw", "Raw" }, { "string", "String" }, { "style", "Style" }, { "xml", "Xml" },
        };

        static readonly object Lock = new object();
        static Type _appResource;
        static Dictionary<int, Tuple<string, string, bool>> _names;   // id -> type, name, is framework
        static Dictionary<string, int> _ids;                          // "type/name" -> id (app)
        static Dictionary<string, XElement> _values;                  // "type/name" -> element of values/*.xml

        internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        static Type AppResource
        {
            get
            {
                if (_appResource != null) return _appResource;
                var own = typeof(ResourceTable).Assembly;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly == own || assembly.IsDynamic) continue;
                    Type[] types;
                    try { types = assembly.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    var found = types.FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
                    if (found != null) return _appResource = found;
                }
                return null;
            }
        }

        // Reads the Resource class once it is loaded (until then, only the framework's ids are known).
        static void Load()
        {
            if (_names != null && _appResource != null) return;
            var app = AppResource;
            var names = new Dictionary<int, Tuple<string, string, bool>>();
            var ids = new Dictionary<string, int>();
            foreach (var pair in ClassOfType)
            {
                var framework = typeof(Android.Resource).GetNestedType(pair.Value);
                if (framework != null)
                    foreach (var f in framework.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        names[(int)f.GetValue(null)] = Tuple.Create(pair.Key, f.Name, true);
                var nested = app == null ? null : app.GetNestedType(pair.Value);
                if (nested == null) continue;
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    int id = (int)f.GetValue(null);
                    names[id] = Tuple.Create(pair.Key, f.Name, false);
                    ids[pair.Key + "/" + f.Name] = id;
                }
            }
            _names = names;
            _ids = ids;
        }

        // The type and name of an id (app or framework); false when it is none.
        internal static bool TryName(int id, out string type, out string name, out bool framework)
        {
            lock (Lock)
            {
                Load();
                Tuple<string, string, bool> entry;
                _names.TryGetValue(id, out entry);
                type = entry == null ? null : entry.Item1;
                name = entry == null ? null : entry.Item2;
                framework = entry != null && entry.Item3;
                return entry != null;
            }
        }

        internal static string NameOf(int id)
        {
            string type, name;
            bool framework;
            if (!TryName(id, out type, out name, out framework))
                throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return name;
        }

        // The app's id of a resource (0 when there is none).
        internal static int IdOf(string type, string name)
        {
            lock (Lock)
            {
                Load();
                int id;
                if (_ids.TryGetValue(type + "/" + name, out id)) return id;
                // Xamarin names a resource "a.b" as a_b.
                return _ids.TryGetValue(type + "/" + name.Replace('.', '_'), out id) ? id : 0;
            }
        }

        // The framework's id of a resource (Android.Resource; 0 when the stand-in has none): "text1" is Text1.
        internal static int FrameworkIdOf(string type, string name)
        {
            string cls;
            if (!ClassOfType.TryGetValue(type, out cls)) return 0;
            var nested = typeof(Android.Resource).GetNestedType(cls);
            if (nested == null) return 0;
            var pascal = string.Concat(name.Split('_').Select(p => p.Length == 0 ? "" : char.ToUpperInvariant(p[0]) + p.Substring(1)));
            var field = nested.GetField(pascal, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        // The id a reference names: "@+id/x", "@id/x", "@android:id/x", "@layout/x"...; 0 when none.
        internal static int IdOfReference(string reference)
        {
            if (string.IsNullOrEmpty(reference) || reference[0] != '@') return 0;
            var r = reference.Substring(reference.StartsWith("@+") ? 2 : 1);
            bool framework = r.StartsWith("android:");
            if (framework) r = r.Substring("android:".Length);
            int slash = r.IndexOf('/');
            if (slash < 0) return 0;
            var type = r.Substring(0, slash);
            var name = r.Substring(slash + 1);
            return framework ? FrameworkIdOf(type, name) : IdOf(type, name);
        }

        // The file of a resource in Resources/<folder>[-qualifiers]/, whatever its extension; null when none.
        internal static string FindFile(string folder, string name, params string[] extensions)
        {
            if (!Directory.Exists(Folder)) return null;
            // Among the matching folders, the shortest name wins here. So drawable comes before
            // drawable-xxhdpi, and a qualified folder (night, land, v21...) is used only when no
            // plainer folder has the file. Android instead picks the folder whose qualifiers best
            // match the device.
            var dirs = Directory.GetDirectories(Folder)
                .Where(d => { var n = Path.GetFileName(d); return n.Equals(folder, StringComparison.OrdinalIgnoreCase) || n.StartsWith(folder + "-", StringComparison.OrdinalIgnoreCase); })
                .OrderBy(d => Path.GetFileName(d).Length);
            foreach (var dir in dirs)
                foreach (var file in Directory.GetFiles(dir))
                {
                    var fileName = Path.GetFileName(file);
                    var dot = fileName.IndexOf('.');
                    var baseName = dot < 0 ? fileName : fileName.Substring(0, dot);
                    var ext = dot < 0 ? "" : fileName.Substring(dot);
                    if (baseName.Equals(name, StringComparison.OrdinalIgnoreCase) && (extensions.Length == 0 || extensions.Contains(ext.ToLowerInvariant())))
                        return file;
                }
            return null;
        }

        // The XML file of a resource (layout, menu, anim...): an error when missing.
        internal static string File(string folder, string name)
        {
            var file = FindFile(folder, name, ".xml");
            if (file == null) throw new Resources.NotFoundException("File res/" + folder + "/" + name + ".xml not found");
            return file;
        }

        // Values (strings, colors, dimens, attrs...) of Resources/values/*.xml, by "type/name".
        internal static XElement Value(string type, string name)
        {
            lock (Lock)
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, XElement>();
                    var dir = Path.Combine(Folder, "values");
                    if (Directory.Exists(dir))
                        foreach (var file in Directory.GetFiles(dir, "*.xml"))
                            foreach (var e in XDocument.Load(file).Root.Elements())
                            {
                                var n = (string)e.Attribute("name");
                                if (n == null) continue;
                                var kind = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                                if (kind == "declare-styleable")
                                {
                                    foreach (var attr in e.Elements("attr"))
                                        if (attr.Attribute("name") != null && (attr.HasElements || attr.Attribute("format") != null))
                                            _values["attr/" + (string)attr.Attribute("name")] = attr;
                                    continue;
                                }
                                if (kind != null) _values[kind + "/" + n] = e;
                            }
                }
                XElement value;
                return _values.TryGetValue(type + "/" + name, out value) ? value : null;
            }
        }

        // A value's text, following references (@color/x, @string/x...) to other values, and theme attributes
        // (?attr/x) to the app's style items or AppCompat's defaults.
        internal static string Resolve(string raw)
        {
            if (raw != null && raw.StartsWith("?"))
            {
                var attr = raw.Substring(raw.LastIndexOfAny(new[] { '/', ':', '?' }) + 1);
                raw = ThemeAttribute(attr);
            }
            for (int depth = 0; raw != null && raw.StartsWith("@") && !raw.StartsWith("@+") && depth < 10; depth++)
            {
                var r = raw.Substring(1);
                int slash = r.IndexOf('/');
                if (slash < 0) return raw;
                var type = r.Substring(0, slash);
                var name = r.Substring(slash + 1);
                if (type.StartsWith("android:"))
                    return type == "android:color" ? FrameworkColor(name) : raw;
                var value = Value(type, name);
                if (value == null) return raw;
                raw = type == "string" ? StringText(value) : value.Value.Trim();
            }
            return raw;
        }

        // A theme attribute: the item the app's styles set, else AppCompat's default; null when none.
        internal static string ThemeAttribute(string name)
        {
            var item = StyleItem(name) ?? StyleItem("android:" + name);
            if (item != null) return item;
            return name == "actionBarSize" ? "56dp" : null;
        }

        static string StyleItem(string itemName)
        {
            var values = Path.Combine(Folder, "values");
            if (!Directory.Exists(values)) return null;
            foreach (var file in Directory.GetFiles(values, "*.xml"))
                foreach (var item in XDocument.Load(file).Root.Elements("style").Elements("item"))
                    if ((string)item.Attribute("name") == itemName) return item.Value.Trim();
            return null;
        }

        static string FrameworkColor(string name)
        {
            switch (name)
            {
                case "white": return "#ffffffff";
                case "black": return "#ff000000";
                case "transparent": return "#00000000";
                default: return null;
            }
        }

        // A string resource's text: quotes and escapes as aapt reads them.
        internal static string StringText(XElement e)
        {
            var text = e.Value;
            var sb = new System.Text.StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"') { quoted = !quoted; continue; }
                if (c == '\\' && i + 1 < text.Length)
                {
                    char n = text[++i];
                    sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n);
                    continue;
                }
                if (!quoted && char.IsWhiteSpace(c))
                {
                    if (sb.Length == 0 || sb[sb.Length - 1] != ' ') sb.Append(' ');
                    continue;
                }
                sb.Append(c);
            }
            return sb.ToString().Trim(' ');
        }

        // A dimension ("16dp", "14sp", "2px"...) in pixels of the stand-in's phone (density 3); false when the
        // text is none.
        internal static bool TryDimension(string text, out float px)
        {
            px = 0;
            try { px = Dimension(text); return true; }
            catch (FormatException) { return false; }
        }

        internal static float Dimension(string text)
        {
            text = (text ?? "").Trim();
            var units = new[] { "dip", "dp", "sp", "px", "pt", "in", "mm" };
            var unit = units.FirstOrDefault(u => text.EndsWith(u, StringComparison.Ordinal)) ?? "px";
            float value = float.Parse(text.EndsWith(unit) ? text.Substring(0, text.Length - unit.Length) : text, CultureInfo.InvariantCulture);
            float density = Android.Views.Display.Density;
            switch (unit)
            {
                // sp is scaled by the density alone here, as if the user's font scale were 1.
                // Android uses scaledDensity, which grows with the font-size setting.
                case "dip": case "dp": case "sp": return value * density;
                case "pt": return value * density * 160f / 72f;
                case "in": return value * density * 160f;
                case "mm": return value * density * 160f / 25.4f;
                default: return value;
            }
        }
    }
}
