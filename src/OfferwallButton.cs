/*
 * Shows its object only when earning coins is allowed and a video or offerwall is available,
 * rechecking at Start and after each click.
 */
using UnityEngine;

public class OfferwallButton : MonoBehaviour
{
	void Start ()
	{
		RefreshState();
	}
	
	void OnClick ()
	{
		RefreshState();
	}
	
	private void RefreshState ()
	{
		// The GameParameters check comes first; when it fails, video and offer availability are
		// not queried.
		if (!GameParameters.ShowEarnCoins())
		{
			gameObject.SetActive(false);
			return;
		}
		
		bool enabled = BrinerexVideoManager.instance.IsVideoAvailable() || BrinerexOfferwallManager.instance.CanShowOffers();
		
		if (enabled)
		{
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
