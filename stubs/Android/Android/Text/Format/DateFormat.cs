// Stand-in for Android (Android.Text.Format): the app only imports the namespace, so it holds one type.
namespace Android.Text.Format
{
    public partial class DateFormat : Java.Lang.Object { }
}
