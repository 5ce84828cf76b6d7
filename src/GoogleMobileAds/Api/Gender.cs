namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enum used by AdRequest to specify the gender of the target demographic.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Explicit numbers keep values stable; Unknown is 0, the default of an unset field.
        /// </summary>
        Unknown = 0,
        Male = 1,
        Female = 2
    }
}
