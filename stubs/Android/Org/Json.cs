// Stand-in for Android (Mono.Android's Org.Json bindings): the app imports the namespace only.
namespace Org.Json
{
    // Placeholder: no type of this namespace is used by the app (it parses JSON with Newtonsoft).
    public partial class JSONException : Java.Lang.Exception { }
}
