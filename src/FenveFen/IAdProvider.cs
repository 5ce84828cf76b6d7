/*
 * Declares the contract every ad network provider meets and the ids it can be given. A provider is
 * set up through Init with an enabled flag, a child-tagged flag and an untyped settings object,
 * and GetNecessaryParams says which ProviderParams slots it needs filled. Callers ask whether an
 * interstitial, banner or native ad is available before showing one. Shown, closed and ready
 * changes come back through the events, while ShowInterstitialAd and ShowRewardedAd return a bool.
 */
using AdsInterop;
using System;
using GoogleMobileAds.Api;

namespace FenveFen
{
    public enum AdNetwork
    {
        NeatPlug,
        GoogleAds,
        HomeAds
    }

    public interface IAdProvider
    {
        event Action<string> OnEventOccured;
        event Action OnInterstitialShown;
        event Action OnInterstitialClosed;

        event Action OnBannerReadyChanged;
        event Action OnNativeReadyChanged;
        event Action OnRewardedShown;
        event Action OnRewardedClosed;
        event Action OnRewardedCompleted;
    
        void Init(bool ads_enabled, bool children_tagged, object settings);
        AdNetwork GetNetworkType();
        ProviderParams[] GetNecessaryParams();
    
        bool IsInterstitialAdAvailable();
        bool IsBannerAdAvailable();
        bool IsNativeAdAvailable();
    
        bool ShowInterstitialAd();
        bool ShowRewardedAd();
        void ShowBannerAd(bool show);
        void ShowNativeAd(bool show);
        void RefreshBannerAd(AdPosition ad_pos, AdSize ad_size);
        void RefreshNativeAd(AdPosition ad_pos, AdSize ad_size);

        void DisableAds();
        void EnableAds();
        string ToString();
    }

    /// <summary>
    /// Takes a whole array of ids for one ProviderParams slot, so one slot can hold several ids.
    /// </summary>
    public interface IHomeAdsProvider : IAdProvider
    {
        void SetHomeAdsIDs(ProviderParams param, string[] ids);
    }

    /// <summary>
    /// Entries are grouped by network prefix, and NeatPlug has no native or rewarded slot.
    /// </summary>
    public enum ProviderParams
    {
        HOMEADS_BANNER_ID,
        HOMEADS_INTERSTITIAL_ID,
        HOMEADS_NATIVE_ID,
        HOMEADS_REWARDED_ID,

        NEATPLUG_BANNER_ID,
        NEATPLUG_INTERSTITIAL_ID,

        GOOGLEADS_BANNER_ID,
        GOOGLEADS_INTERSTITIAL_ID,
        GOOGLEADS_NATIVE_ID,
        GOOGLEADS_REWARDED_ID,
    }
}
