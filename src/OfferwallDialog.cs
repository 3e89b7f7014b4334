/*
 * Dialog registered with ObjectBroker and hidden at Awake. Show reveals only the video and offer
 * buttons that are currently available, and does nothing when neither is. Either choice unloads
 * sounds and unused assets and forces a garbage collection before handing off.
 */
using UnityEngine;

/**
 * Confirmation dialog for showing IA-approved offerwalls
 */
public class OfferwallDialog : MonoBehaviour
{
	public GameObject videoButton;
	public GameObject offerButton;
	
	void Awake ()
	{
		ObjectBroker.Register(this);
		NGUITools.SetActiveChildren(gameObject, false, false);
	}

	public void Show ()
	{
		if (!BrinerexVideoManager.instance.IsVideoAvailable()
			&& !BrinerexOfferwallManager.instance.CanShowOffers())
		{
			return;
		}
		
		// Activates every child first, then switches off unavailable buttons one by one, so each
		// Show re-evaluates both.
		NGUITools.SetActiveChildren(gameObject, true, false);

		if (!BrinerexVideoManager.instance.IsVideoAvailable())
		{
			NGUITools.SetActive(videoButton, false);
		}
		
		if (!BrinerexOfferwallManager.instance.CanShowOffers())
		{
			NGUITools.SetActive(offerButton, false);
		}
	}
	
    void OfferClicked ()
    {
		// Memory is released in this order, sounds, then unused assets, then a collection, before
		// the external offer screen opens.
		SoundManager.instance.ExplicitUnload();
		Resources.UnloadUnusedAssets(); //really want to unload all unused assets
		System.GC.Collect();
		
		BrinerexOfferwallManager.instance.ShowOffers();
    }
	
    void VideoClicked ()
    {
		SoundManager.instance.ExplicitUnload();
		Resources.UnloadUnusedAssets(); //really want to unload all unused assets
		System.GC.Collect();
		
		BrinerexVideoManager.instance.ShowVideo();
    }
	
	void CloseClicked ()
	{
		// Hiding only the children keeps this object active, so ObjectBroker's registered
		// reference stays usable for the next Show.
		NGUITools.SetActiveChildren(gameObject, false, false);
	}
}
