namespace GoogleMobileAds.Api
{
    using GoogleMobileAds.Common;

    /// <summary>
    /// Provides an interface for handling in-app purchase products.
    /// </summary>
    public interface IInAppPurchaseResult
    {
        /// <summary>
        /// Gets the product Id of the custom in-app purchase.
        /// </summary>
        /// <value>The product identifier for this custom in-app purchase.</value>
        string ProductId { get; }
        
        /// <summary>
        /// Finishes the purchase.
        /// </summary>
        void FinishPurchase();
    }
}
