/// <summary>
/// A platform's interstitial networks, as BrinerexInterstitialManager drives them. The impl calls
/// BrinerexInterstitialManager.interstitialDismissed when a shown ad closes.
/// </summary>
public interface IBrinerexInterstitialImpl
{
	void DoInitialization();
	void RequestInterstitial();
	bool HasInterstitial();
	bool ShowInterstitial();
}
