namespace GoogleMobileAds.Common
{
    using System;

    using GoogleMobileAds.Api;

    internal interface INativeExpressAdClient
    {
        // Gets called when an ad request has successfully loaded.
        event EventHandler<EventArgs> OnAdLoaded;

        // Gets called when an ad request failed to load.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Gets called when an ad opens an overlay that covers the screen.
        event EventHandler<EventArgs> OnAdOpening;

        // Gets called when an ad removes the overlay that covers the screen.
        event EventHandler<EventArgs> OnAdClosed;

        // Gets called when an ad is about to cause the application to go into the background,
        // for example, if the user clicks on an ad and gets sent to the App Store.
        event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// A view is placed either by a preset AdPosition or by explicit x and y coordinates.
        /// </summary>
        void CreateNativeExpressAdView(string adUnitId, AdSize adSize, AdPosition position);

        void CreateNativeExpressAdView(string adUnitId, AdSize adSize, int x, int y);

        /// <summary>
        /// The load result arrives through OnAdLoaded or OnAdFailedToLoad; the method returns
        /// nothing.
        /// </summary>
        void LoadAd(AdRequest request);

        void ShowNativeExpressAdView();

        void HideNativeExpressAdView();

        void DestroyNativeExpressAdView();
    }
}
