namespace welviRel.Models
{
    /// <summary>
    /// The data of an interstitial page shown after sign-in.
    /// </summary>
    public class InterstitialPage
    {
    }
}
