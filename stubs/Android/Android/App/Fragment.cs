// Stand-in for Android (Android.App.Fragment): the app only names it in a using alias (its fragments are the
// support library's).
namespace Android.App
{
    // Placeholder: no member of it is used by the app.
    public partial class Fragment : Java.Lang.Object { }
}
