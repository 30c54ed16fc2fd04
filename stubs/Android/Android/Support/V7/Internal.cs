// Stand-in for the Android Support library v7 (Android.Support.V7.Internal.Widget.TintManager, and the namespaces
// Android.Support.V7.Internal.App, Android.Support.V7.Widget.Util and Android.Support.V7.GridLayout.Widget, which the
// app imports only): a tinted drawable is the resource's drawable (no tint is drawn).
using Android.Content;

namespace Android.Support.V7.Internal.Widget
{
    public partial class TintManager : Java.Lang.Object
    {
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int resId)
        {
            return context.Resources.GetDrawable(resId);
        }
    }
}

namespace Android.Support.V7.Internal.App
{
    // Placeholder: no type of this namespace is used by the app.
    public partial class ToolbarActionBar : Java.Lang.Object { }
}

namespace Android.Support.V7.Widget.Util
{
    // Placeholder: no type of this namespace is used by the app.
    public partial class SortedListAdapterCallback : Java.Lang.Object { }
}

namespace Android.Support.V7.GridLayout.Widget
{
    // Placeholder: no type of this namespace is used by the app.
    public partial class GridLayoutPlaceholder : Java.Lang.Object { }
}
