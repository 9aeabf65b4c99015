using GoogleMobileAds.Common;
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The position at which a banner ad should be placed within the screen.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// The top edge of the screen.
        /// </summary>
        Top,
        /// <summary>
        /// The bottom edge of the screen.
        /// </summary>
        Bottom,
        /// <summary>
        /// The top-left corner of the screen.
        /// </summary>
        TopLeft,
        /// <summary>
        /// The top-right corner of the screen.
        /// </summary>
        TopRight,
        /// <summary>
        /// The bottom-left corner of the screen.
        /// </summary>
        BottomLeft,
        /// <summary>
        /// The bottom-right corner of the screen.
        /// </summary>
        BottomRight,
    }
}
