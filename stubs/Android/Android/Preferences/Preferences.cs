// Stand-in for Android (Android.Preferences): the app imports the namespace only.
namespace Android.Preferences
{
    // Placeholder: no type of this namespace is used by the app.
    public partial class PreferenceManager : Java.Lang.Object { }
}
