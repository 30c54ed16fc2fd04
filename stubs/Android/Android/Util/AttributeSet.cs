// Stand-in for Android (Android.Util.IAttributeSet): the attributes of one element of a layout file.
namespace Android.Util
{
    public partial interface IAttributeSet
    {
    }
}
