// Stand-in for Android (Android.Database): the app imports the namespace only.
namespace Android.Database
{
    // Placeholder: no type of this namespace is used by the app.
    public partial interface ICursor { }
}
