// Stand-in for Android (Android.Text.Style.ClickableSpan): a span of text that calls the app back when tapped.
using Android.Views;

namespace Android.Text.Style
{
    public abstract partial class CharacterStyle : Java.Lang.Object { }

    public abstract partial class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);
    }
}
