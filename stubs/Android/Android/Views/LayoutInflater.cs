// Stand-in for Android (Android.Views.LayoutInflater): builds a view tree from a layout file of the app
// (<AppContext.BaseDirectory>/Resources/layout/NAME.xml, NAME found through the app's Resource.Layout).
// Each element becomes a view made through its (Context, IAttributeSet) constructor, which reads its own
// attributes (id, text, visibility...) as on Android; a bare element name is an Android.Widget, Android.Views
// or Android.Webkit class, a dotted one a class of any loaded assembly (case-insensitive); <include> and
// <merge> work as on Android. The parent gives each child its layout params (width, height, margins).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
    public partial class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> ViewTypes = new Dictionary<string, Type>();

        protected LayoutInflater(Context context) { Context = context; }

        public Context Context { get; private set; }

        /// <summary>
        /// Each call builds a new inflater; Android returns the one the context holds as a system
        /// service.
        /// </summary>
        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        public virtual LayoutInflater CloneInContext(Context newContext) { return new LayoutInflater(newContext); }

        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        // The root view of the layout; with attachToRoot, the layout is added to root and root is returned.
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            return Inflate(LoadLayout(resource), root, attachToRoot);
        }

        View Inflate(XElement element, ViewGroup root, bool attachToRoot)
        {
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(element, root);
                return root;
            }
            var view = CreateView(element);
            ViewGroup.LayoutParams lp = null;
            if (root != null)
            {
                lp = LayoutParamsFor(element, root);
                if (!attachToRoot) view.LayoutParameters = lp;
            }
            AddChildren(element, view);
            if (root != null && attachToRoot)
            {
                root.AddView(view, lp);
                return root;
            }
            return view;
        }

        // The layout file's root element; the framework's simple list item layouts are one TextView (text1).
        static XElement LoadLayout(int resource)
        {
            string type, name;
            bool framework;
            if (!ResourceTable.TryName(resource, out type, out name, out framework) || type != "layout")
                throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " is no layout");
            if (framework)
                return new XElement("TextView",
                    new XAttribute(XNamespace.Xmlns + "android", ResourceTable.AndroidNs.NamespaceName),
                    new XAttribute(ResourceTable.AndroidNs + "id", "@android:id/text1"),
                    new XAttribute(ResourceTable.AndroidNs + "layout_width", "match_parent"),
                    new XAttribute(ResourceTable.AndroidNs + "layout_height", "wrap_content"));
            return XDocument.Load(ResourceTable.File("layout", name)).Root;
        }

        void AddChildren(XElement element, View view)
        {
            var group = view as ViewGroup;
            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "requestFocus":
                        view.RequestFocus();
                        continue;
                    case "include":
                        Include(child, group);
                        continue;
                }
                if (group == null)
                    throw new InflateException("<" + child.Name.LocalName + "> inside <" + element.Name.LocalName + ">, which is no view group");
                Inflate(child, group, true);
            }
        }

        // <include layout="@layout/x">: its id, visibility and layout size replace those of x's root.
        void Include(XElement include, ViewGroup parent)
        {
            int layout = ResourceTable.IdOfReference((string)include.Attribute("layout"));
            if (layout == 0) throw new InflateException("<include> names no layout: " + (string)include.Attribute("layout"));
            var element = LoadLayout(layout);
            if (element.Name.LocalName == "merge")
            {
                AddChildren(element, parent);
                return;
            }
            var view = CreateView(element);
            var sized = include.Attribute(ResourceTable.AndroidNs + "layout_width") != null && include.Attribute(ResourceTable.AndroidNs + "layout_height") != null;
            var lp = LayoutParamsFor(sized ? include : element, parent);
            var id = (string)include.Attribute(ResourceTable.AndroidNs + "id");
            if (id != null) view.Id = ResourceTable.IdOfReference(id);
            var visibility = (string)include.Attribute(ResourceTable.AndroidNs + "visibility");
            if (visibility != null) view.Visibility = View.ParseVisibility(visibility);
            AddChildren(element, view);
            parent.AddView(view, lp);
        }

        View CreateView(XElement element)
        {
            var name = element.Name.LocalName;
            if (name == "view") name = (string)element.Attribute("class");
            if (name == "fragment")
                throw new InflateException("<fragment> in layouts is not supported by the stand-in; add fragments in code");
            var type = ViewType(name);
            if (type == null) throw new InflateException("Binary XML: Error inflating class " + name);
            var attrs = new XmlAttributeSet(element);
            var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            try
            {
                if (ctor != null) return (View)ctor.Invoke(new object[] { Context, attrs });
                // This falls back to a (Context) constructor plus ReadAttributes. Android fails
                // inflation for a class without a (Context, AttributeSet) constructor.
                ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null);
                if (ctor == null) throw new InflateException("Binary XML: Error inflating class " + name + ": no (Context, IAttributeSet) constructor");
                var view = (View)ctor.Invoke(new object[] { Context });
                view.ReadAttributes(attrs);
                return view;
            }
            catch (TargetInvocationException e)
            {
                // The constructor's own exception is rethrown unwrapped; Android wraps it in an
                // InflateException.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static Type ViewType(string name)
        {
            lock (ViewTypes)
            {
                Type type;
                if (ViewTypes.TryGetValue(name, out type)) return type;
                if (name.IndexOf('.') < 0)
                {
                    var own = typeof(View).Assembly;
                    type = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }
                        .Select(ns => own.GetType(ns + name)).FirstOrDefault(t => t != null);
                }
                else
                {
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (assembly.IsDynamic) continue;
                        Type[] types;
                        try { types = assembly.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                        type = types.FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && string.Equals(t.FullName.Replace('+', '.'), name, StringComparison.OrdinalIgnoreCase));
                        if (type != null) break;
                    }
                }
                if (type != null) ViewTypes[name] = type;
                return type;
            }
        }

        // The layout params the parent gives a child element: layout_width/height, margins and weight.
        static ViewGroup.LayoutParams LayoutParamsFor(XElement element, ViewGroup parent)
        {
            var lp = parent.NewLayoutParams(Size(element, "layout_width"), Size(element, "layout_height"));
            var margins = lp as ViewGroup.MarginLayoutParams;
            if (margins != null)
            {
                // Each side attribute overrides layout_margin here, while Android ignores the side
                // margins whenever layout_margin is set.
                int all = Dimension(element, "layout_margin", 0);
                margins.SetMargins(
                    Dimension(element, "layout_marginLeft", Dimension(element, "layout_marginStart", all)),
                    Dimension(element, "layout_marginTop", all),
                    Dimension(element, "layout_marginRight", Dimension(element, "layout_marginEnd", all)),
                    Dimension(element, "layout_marginBottom", all));
            }
            var linear = lp as Android.Widget.LinearLayout.LayoutParams;
            var weight = (string)element.Attribute(ResourceTable.AndroidNs + "layout_weight");
            if (linear != null && weight != null) linear.Weight = float.Parse(ResourceTable.Resolve(weight), CultureInfo.InvariantCulture);
            // A drawer's edge: start/left 3, end/right 5 (left-to-right text).
            var drawer = lp as Android.Support.V4.Widget.DrawerLayout.LayoutParams;
            var gravity = (string)element.Attribute(ResourceTable.AndroidNs + "layout_gravity");
            // Any other gravity, combined flags included, gives 0 here, where Android parses every
            // gravity keyword.
            if (drawer != null && gravity != null) drawer.Gravity = gravity == "start" || gravity == "left" ? 0x800003 : gravity == "end" || gravity == "right" ? 0x800005 : 0;
            return lp;
        }

        static int Size(XElement element, string attribute)
        {
            var value = (string)element.Attribute(ResourceTable.AndroidNs + attribute);
            // A missing layout_width or layout_height gives WrapContent here; Android fails
            // inflation instead.
            if (value == null) return ViewGroup.LayoutParams.WrapContent;
            value = ResourceTable.Resolve(value);
            if (value == "match_parent" || value == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            float px;
            if (value == "wrap_content" || !ResourceTable.TryDimension(value, out px)) return ViewGroup.LayoutParams.WrapContent;
            // Rounds by adding 0.5 and truncating, as Dimension does, so a positive size under
            // half a pixel becomes 0, which Android's dimension conversion raises to 1.
            return (int)(px + 0.5f);
        }

        static int Dimension(XElement element, string attribute, int defaultValue)
        {
            var value = (string)element.Attribute(ResourceTable.AndroidNs + attribute);
            float px;
            return value != null && ResourceTable.TryDimension(ResourceTable.Resolve(value), out px) ? (int)(px + 0.5f) : defaultValue;
        }
    }

    public partial class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
    }
}
