// Stand-in for Android (the root Android namespace: Android.Resource, the platform's own resource ids, numbered as
// in the framework's android.R).
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Attribute
        {
            public const int StateChecked = 16842912;
        }

        public sealed partial class Id
        {
            public const int Text1 = 16908308;
            public const int Home = 16908332;
        }

        public sealed partial class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }

        public sealed partial class Style
        {
            public const int ThemeBlackNoTitleBar = 16973830;
            public const int ThemeTranslucentNoTitleBar = 16973840;
            public const int ThemeHoloLightDialog = 16973939;
        }
    }
}
