// Stand-in for ZXing.Net.Mobile's namespace ZXing.Mobile: the app imports it (SpecialCardValidationActivity.cs) but
// uses nothing from it; ZXing.Net itself is the real package.
namespace ZXing.Mobile
{
    internal static class NamespacePlaceholder { }
}
