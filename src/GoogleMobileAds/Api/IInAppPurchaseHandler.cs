namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Defines an object that handles in-app purchases from orders originating
    /// from a mediated network or from ad-manager direct campaigns using our
    /// IN_APP_PURCHASE ad type.
    /// </summary>
    public interface IInAppPurchaseHandler
    {
        /// <summary>
        /// Called when a purchase has finished being made. You can call the Finish
        /// function on the result at anytime to display a fill screen and complete
        /// the purchase immediately. If you do not call finish, we will complete the
        /// purchase for you when the Activity we've presented closes.
        /// </summary>
        /// <param name="result">The IInAppPurchaseResult object.</param>
        void OnInAppPurchaseFinished(IInAppPurchaseResult result);

        /// <summary>
        /// Called when we are determining if a purchase is valid on your 3rd party
        /// billing service. You must return true/false if the purchase is valid for
        /// your service and we will decide whether or not to display a IN_APP_PURCHASE
        /// type creative to a user. This is called each time the ad tries to display.
        ///
        /// This allows us to filter out users who return items, or items being racked
        /// by users without consuming the purchase. If the user has already consumed
        /// the product, and you return true from this function, no ad will
        /// display. It is your responsibility to ensure you report the validity
        /// correctly. We will still attempt to finish the purchase even if you
        /// return false here, in case you have asynchronous confirmation logic
        /// with your backend server.
        /// </summary>
        /// <param name="sku"> The product ID of the item.</param>
        /// <returns> A boolean indicating whether a purchase was successful.</returns>
        bool IsValidPurchase(string sku);

        /// <summary>
        /// Optional. Gets or sets the Android public key used for purchase validation.
        /// If you return a public key here, when the user goes to buy any items from
        /// the landing page, if they have Google Play Services installed and active
        /// we will use GMSCore to validate their purchases and auto populate the
        /// public key for you. Initiate in app purchases directly on your Activity
        /// by calling googleMobileAdsActivity.launchBillingFlow(sku); If you wish to
        /// handle building cals for Google Play yourself, you can do so in the same
        /// way you would normally, assuming you have the Google Bill Lopu aar included
        /// in your project. If you do not wish to allow GMSCore to validate purchases
        /// for you, or aren not using the markets purchase mechanism, but are completing
        /// purchases else where, then you can leave this function alone.
        /// </summary>
        /// <value>The android public key.</value>
        string AndroidPublicKey { get; }
    }
}
