namespace GoogleMobileAds.Api
{
    using GoogleMobileAds.Common;

    /// <summary>
    /// Provides an interface for handling custom in-app purchase products.
    /// </summary>
    public interface ICustomInAppPurchase
    {
        /// <summary>
        /// Gets the product Id of the custom in-app purchase.
        /// </summary>
        /// <value>The product identifier for this custom in-app purchase.</value>
        string ProductId { get; }

        /// <summary>
        /// Records the purchase product resolution.
        /// </summary>
        /// <param name="resolution">The resolution type (failed, success, cancelled, invalid product).</param>
        void RecordResolution(PurchaseResolutionType resolution);
    }

    /// <summary>
    /// Provides an interface for processing custom in-app purchases.
    /// </summary>
    public interface ICustomInAppPurchaseProcessor
    {
        /// <summary>
        /// Processes the custom in-app purchase.
        /// </summary>
        /// <param name="purchase">The custom in-app purchase.</param>
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }
}
