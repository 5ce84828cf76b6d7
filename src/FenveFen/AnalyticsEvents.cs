using AdsInterop;
using System.Collections.Generic;
using UnityEngine;
#if FIREBASE
using Firebase.Analytics;
#endif
using Parameter = System.Collections.Generic.Dictionary<string, string>;

namespace FenveFen
{
    public enum AnalyticsEvents
    {
        StartApplication,
        CloseApplication,
        LogScreen,
        BannerClicked,
        InterstitialClicked,
        OpenPub,
        OpenPromo,
        Custom,
        NeatPlugError,
        HomeAdsError
    }
}
