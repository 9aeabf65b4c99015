/*
 * Platform-facing contracts for interstitial and banner ads: each ad is created with an ad unit
 * ID, loaded with an AdRequest, shown, and finally destroyed.
 */
namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;

    internal interface IGoogleMobileAdsInterstitialClient
    {
        void CreateInterstitialAd(string adUnitId);

        void LoadAd(AdRequest request);

        bool IsLoaded();

        void ShowInterstitial();

        void DestroyInterstitial();

        /// <summary>
        /// Pairs the purchase listener with the Android public key.
        /// </summary>
        void SetInAppPurchaseParams(IInAppPurchaseListener listener,
            string androidPublicKey);
    }

    internal interface IGoogleMobileAdsBannerClient
    {
        void CreateBannerView(string adUnitId, AdSize adSize,
            AdPosition position);

        void LoadAd(AdRequest request);

        void ShowBannerView();

        void HideBannerView();

        void DestroyBannerView();
    }
}
