namespace GoogleMobileAds.Api
{
    using GoogleMobileAds.Common;

    /// <summary>
    /// Provides an interface for handling default in-app purchase products.
    /// </summary>
    public interface IDefaultInAppPurchaseProcessor
    {
        /// <summary>
        /// Processes the completed in app purchase product.
        /// </summary>
        /// <param name="result">The completed in-app purchase result.</param>
        void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);
        
        /// <summary>
        /// Determines whether the purchase of the given product is valid.
        /// </summary>
        /// <param name="sku">Product identifier of a managed in-app purchase.</param>
        bool IsValidPurchase(string sku);

        /// <summary>
        /// This property is used to retrieve the Android Public key that's local to your
        /// game.
        /// </summary>
        /// <value>The android public key.</value>
        string AndroidPublicKey { get; }
    }
}
