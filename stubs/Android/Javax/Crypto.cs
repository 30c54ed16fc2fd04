// Stand-in for Android (Mono.Android's Javax.Crypto bindings): the app imports the namespace only.
namespace Javax.Crypto
{
    // Placeholder: no type of this namespace is used by the app.
    public partial class Cipher : Java.Lang.Object { }
}
