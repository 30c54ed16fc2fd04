namespace Frontend
{
    /// <summary>
    /// Ids kept from the AppCompat frontend: the recycler view types of the points-widget and card
    /// layouts (the main screen caps their recycled pools; its adapter shows none of them now) and
    /// the font size of a short invite promo code.
    /// </summary>
    public static class FrontendAppCompat
    {
        public const int PointsWidgetStampLayoutCardId = 1;
        public const int PointsWidgetBarCodeLayoutCardId = 2;
        public const int PointsWidgetFramedStampCardCodeLayoutCardId = 3;
        public const int PointsWidgetNiceStampCardCodeLayoutCardId = 4;
        public const int PointsWidgetStampCardCodeLayoutCardId = 5;
        public const int DiscountCardId = 6;
        public const int LikeFacebookCardId = 7;
        public const int BonusCardId = 8;
        public const int PhotoCardId = 9;
        public const int SocialPhotoCardId = 10;

        public const int ContinueRouteFontSize = Resource.Dimension.continue_route_font_size;
    }
}
