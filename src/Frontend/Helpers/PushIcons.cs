namespace Frontend
{
    /// <summary>
    /// Notification icons: the flat one (tinted with Styles.Main_Color) and the silhouette.
    /// </summary>
    public enum PushIcons
    {
        ICON_FLAT = Resource.Drawable.ic_push_flat,
        ICON_SILHOUETTE = Resource.Drawable.ic_push_silhouette
    }
}
