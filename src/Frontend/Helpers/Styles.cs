namespace Frontend
{
    /// <summary>
    /// Colours of the partner's style that code outside the layouts needs.
    /// </summary>
    public static class Styles
    {
        public const int Main_Color = Resource.Color.lp_color_main;
    }
}
