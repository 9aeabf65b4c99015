// A stand-in of the ads plugin, which is not rebuilt: no ad loads and no purchase is ever made.
// These types are only named by the plugin's client interfaces in src/GoogleMobileAds/Common.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdSize
    {
    }
}
