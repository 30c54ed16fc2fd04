/*
 * Shows the navigation drawer entries as a glyph from a bundled icon font next to the entry's
 * label. Rows are inflated once, and their two TextViews are kept in a tagged ViewHolder for
 * reuse. On each bind, the label picks its glyph by matching it against backend card titles and
 * localised menu strings.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.UserInterface;
using BackendLibrary.Utils.i18n;

namespace Frontend.Helpers
{
    class NavigationDrawerAdapter : ArrayAdapter<string>
    {
        private List<string> _list;
        private int _listItemLayoutId;

        public NavigationDrawerAdapter(Context context, int listItemLayoutId, IList<string> objects)
            : base(context, (int)listItemLayoutId, objects)
        {
            // The list passed in must be a List<string>; any other IList makes this cast throw.
            _list = (List<string>) objects;
            _listItemLayoutId = listItemLayoutId;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder viewHolder;
            if (convertView == null)
            {
                convertView = LayoutInflater.From(parent.Context).Inflate(_listItemLayoutId, parent, false);
                viewHolder = new ViewHolder(convertView.FindViewById<TextView>(Resource.Id.icon), 
                                            convertView.FindViewById<TextView>(Resource.Id.name));
                // The holder is stored under a resource-id key, so it does not disturb the view's
                // plain tag.
                convertView.SetTag(Resource.String.viewHolderTag, viewHolder);
            }
            else
            {
                viewHolder = (ViewHolder) convertView.GetTag(Resource.String.viewHolderTag);
            }

            // The typeface is set on each bind, so a recycled row always gets it.
            Typeface font = FontsLoader.LoadTypeface(parent.Context, "icon_fonts.ttf");
            viewHolder.Icon.SetTypeface(font, TypefaceStyle.Normal);
            viewHolder.Icon.Text = GetIconByText(_list[position]);
            viewHolder.Name.Text = _list[position];
            return convertView;
        }

        /// <summary>
        /// Conditions are tried in order and the first match wins: the split-order and show-menu
        /// entries only when the backend says they are shown, then the localised menu names, then
        /// the Debug entry. An unmatched label gets an empty glyph, leaving only its name.
        /// </summary>
        private string GetIconByText(string text)
        {
            if (LpBackend.Instance.NeedToShowNavigationDrawerSplitOrder() && 
                    text == LpBackend.Instance.GetSplitOrderCard().PreviewText)
            {
                return "q";
            }
            else if (LpBackend.Instance.NeedToShowNavigationDrawerShowMenu() && 
                    text == LpBackend.Instance.GetShowMenuCard().PreviewText)
            {
                return "s";
            }
			else if (I18N.NAVIGATION_MAIN.Equals(text))
			{
				return "D";
			}
			else if (I18N.NAVIGATION_ABOUT_US.Equals(text))
            {
                return "H";
            }
			else if (I18N.NAVIGATION_SHARE_WITH_FRIEND.Equals(text))
            {
                return "G";
            }
			else if (I18N.NAVIGATION_SETTINGS.Equals(text))
            {
                return "F";
            }
			else if (I18N.NAVIGATION_TECHSUPPORT.Equals(text))
            {
                return "E";
            }
            else if ("Debug".Equals(text))
            {
                return "p";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.SetTag only stores Java objects.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            private TextView _icon;
            private TextView _name;

            public ViewHolder(TextView icon, TextView name)
            {
                _icon = icon;
                _name = name;
            }

            public TextView Icon
            {
                get { return _icon; }
            }

            public TextView Name
            {
                get { return _name; }
            }
        }
    }
}
