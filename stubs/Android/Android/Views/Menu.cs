// Stand-in for Android (Android.Views: IMenu, IMenuItem, MenuInflater): an options menu is the list of items
// read from the app's res/menu file (id, title, visibility, the action view or provider an item declares);
// the device lists the visible ones and selects them through the activity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    public partial interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public partial interface IMenuItem
    {
        int ItemId { get; }
        bool IsVisible { get; }
        View ActionView { get; }
        IMenuItem SetActionView(View view);
        IMenuItem SetVisible(bool visible);
    }

    // The options menu of an activity.
    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        public Menu(Context context) { Context = context; }

        public Context Context { get; private set; }

        // The items in menu order.
        public readonly List<MenuItem> Items = new List<MenuItem>();

        public IMenuItem FindItem(int id) { return Items.FirstOrDefault(i => i.ItemId == id); }
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title) { ItemId = id; Title = title; IsVisible = true; }

        public int ItemId { get; private set; }
        public string Title { get; set; }
        public bool IsVisible { get; private set; }
        public View ActionView { get; private set; }

        public IMenuItem SetActionView(View view)
        {
            ActionView = view;
            Android.Support.V4.View.MenuItemCompat.SetActionView(this, view);
            return this;
        }

        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }

        public override string ToString() { return Title; }
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        readonly Context _context;

        public MenuInflater(Context context) { _context = context; }

        // Adds the items of res/menu/NAME.xml (in groups too) to the menu.
        public void Inflate(int menuRes, IMenu menu)
        {
            var target = (Menu)menu;
            var root = XDocument.Load(ResourceTable.File("menu", ResourceTable.NameOf(menuRes))).Root;
            var elements = root.Elements().SelectMany(e => e.Name.LocalName == "group" ? e.Elements() : new[] { e });
            foreach (var element in elements.Where(e => e.Name.LocalName == "item"))
            {
                var id = (string)element.Attribute(ResourceTable.AndroidNs + "id");
                var title = (string)element.Attribute(ResourceTable.AndroidNs + "title");
                var item = new MenuItem(id == null ? 0 : ResourceTable.IdOfReference(id), title == null ? null : ResourceTable.Resolve(title));
                var visible = (string)element.Attribute(ResourceTable.AndroidNs + "visible");
                if (visible == "false") item.SetVisible(false);
                var viewClass = AppAttribute(element, "actionViewClass");
                if (viewClass != null) item.SetActionView((View)Create(viewClass));
                var providerClass = AppAttribute(element, "actionProviderClass");
                if (providerClass != null)
                    Android.Support.V4.View.MenuItemCompat.SetActionProvider(item, (Android.Support.V4.View.ActionProvider)Create(providerClass));
                target.Items.Add(item);
            }
        }

        static string AppAttribute(XElement element, string name)
        {
            var a = element.Attributes().FirstOrDefault(x => x.Name.LocalName == name);
            return a == null ? null : a.Value;
        }

        // An action view or provider class named in the menu file, made with the menu's context.
        object Create(string className)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                var type = assembly.GetTypes().FirstOrDefault(t => string.Equals(t.FullName.Replace('+', '.'), className, StringComparison.OrdinalIgnoreCase));
                if (type != null) return Activator.CreateInstance(type, _context);
            }
            throw new InflateException("Cannot instantiate class: " + className);
        }
    }
}
