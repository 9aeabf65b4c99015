/*
 * A test purchase handler for the Google Mobile Ads in-app purchase API that accepts only the
 * listed SKU and finishes every purchase that reaches it, reporting success through a static
 * message.
 */
using GoogleMobileAds.Api;

public class GoogleMobileAdsDemoHandler : IInAppPurchaseHandler
{
    private readonly string[] validSkus = { "android.test.purchased" };

    public void OnInAppPurchaseFinished(IInAppPurchaseResult result)
    {
        result.FinishPurchase();
        GoogleMobileAdsDemoScript.OutputMessage = "Purchase Succeeded! Credit user here.";
    }

    /// <summary>
    /// An exact, case-sensitive match against validSkus.
    /// </summary>
    public bool IsValidPurchase(string sku)
    {
        foreach (var validSku in validSkus)
        {
            if (sku == validSku)
            {
                return true;
            }
        }
        return false;
    }

    public string AndroidPublicKey
    {
        get { return null; }
    }
}
