/// <summary>
/// Holds the message that GoogleMobileAdsDemoHandler reports after a purchase.
/// </summary>
public class GoogleMobileAdsDemoScript
{
    public static string OutputMessage;
}
