// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api) and the AdsInterop library: the
// types that the game's ad interfaces name. The game has no ad provider and calls none of them.
using System;

namespace GoogleMobileAds.Api
{
    public class AdSize { }
    public class AdRequest { }
    public class AdFailedToLoadEventArgs : EventArgs { }
    public class CustomNativeEventArgs : EventArgs { }
}

namespace AdsInterop
{
    /// <summary>The FenveFen files import this namespace; nothing in it is called.</summary>
    public static class AdsInteropLibrary { }
}
