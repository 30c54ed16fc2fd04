// Stand-in for Android (Android.App.Admin): the app imports the namespace only.
namespace Android.App.Admin
{
    // Placeholder: no type of this namespace is used by the app.
    public partial class DevicePolicyManager : Java.Lang.Object { }
}
