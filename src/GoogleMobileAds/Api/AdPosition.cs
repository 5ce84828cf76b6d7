namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enum used by the Banner to specify the position type being used.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Explicit values fix each position's number; reordering members does not change them.
        /// </summary>
        Top = 0,
        Bottom = 1,
        TopLeft = 2,
        TopRight = 3,
        BottomLeft = 4,
        BottomRight = 5,
        Center = 6
    }
}
