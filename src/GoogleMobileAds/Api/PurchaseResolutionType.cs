namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents a purchase request resolution type, detailing how the processing of the purchase
    /// request was handled. Used in finishing a custom in-app purchase product.
    /// </summary>
    public enum PurchaseResolutionType
    {
        /// <summary>
        /// Represents a failed in-app purchase request.
        /// </summary>
        Failure = 0,
        
        /// <summary>
        /// Represents a successful in-app purchase request.
        /// </summary>
        Success = 1,
        
        /// <summary>
        /// Represents a cancelled in-app purchase request.
        /// </summary>
        Cancelled = 2,
        
        /// <summary>
        /// Represents an invalid product in-app purchase request.
        /// </summary>
        InvalidProduct = 3
    }
}
