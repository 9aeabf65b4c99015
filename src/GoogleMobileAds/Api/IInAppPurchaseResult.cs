namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents an in-app purchase result.
    /// </summary>
    public interface IInAppPurchaseResult
    {
        /// <summary>
        /// Finish the purchase and consume the product. If you do not call this,
        /// when the adActivity we show closes, we will automatically consume the
        /// product for you.
        /// </summary>
        void FinishPurchase();

        /// <summary>
        /// Gets the product id.
        /// </summary>
        /// <value>The product id.</value>
        string ProductId { get; }
    }
}
