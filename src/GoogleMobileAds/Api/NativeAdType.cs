namespace GoogleMobileAds.Api
{
    using System;
    using GoogleMobileAds.Common;

    /// <summary>
    /// Enum that specifies the various Native types supported.
    /// </summary>
    public enum NativeAdType
    {
        // Custom ad type that only has images and strings as assets.
        CustomTemplate
    }
}
