/*
 * Offerwall handler for Aarki that counts as configured only on the GOOGLE platform with both
 * Android keys set. In that case Start subscribes to the reward event, registers the app and
 * enables reward callbacks, and rewards reach BrinerexOfferwallManager through that event instead
 * of by polling.
 */
using UnityEngine;

public class AarkiOfferwallHandler : AbstractOfferwallHandler
{
	public override bool ApiKeysConfigured
	{
		get
		{
			return BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.GOOGLE
				&& !string.IsNullOrEmpty( ApiKeys.Instance.AARKI_CLIENT_SECURITY_KEY_ANDROID )
				&& !string.IsNullOrEmpty( ApiKeys.Instance.AARKI_OFFERWALL_PLACEMENT_ID_ANDROID );
		}
	}

	private void Start()
	{
		if( !ApiKeysConfigured )
		{
			Debug.LogWarning( "BrinerexAds - keys not set for Aarki, ignoring..." );
			return;
		}

		Aarki.AarkiAndroidManager.rewardsCallbackEvent += rewardsCallbackEvent;
		Aarki.AarkiAndroid.registerApp( ApiKeys.Instance.AARKI_CLIENT_SECURITY_KEY_ANDROID );
		Aarki.AarkiAndroid.enableRewardsCallback();
	}

	public override void ShowOffers()
	{
		Aarki.AarkiAndroid.showAds( ApiKeys.Instance.AARKI_OFFERWALL_PLACEMENT_ID_ANDROID, null );
	}

	/// <summary>
	/// Does nothing, because currency arrives only through rewardsCallbackEvent.
	/// </summary>
	public override void CheckForCurrency()
	{
	}

	/// <summary>
	/// Ignores the placement, and BrinerexOfferwallManager drops amounts of zero or less.
	/// </summary>
	private void rewardsCallbackEvent( string placement, int amount )
	{
		BrinerexOfferwallManager.instance.HandlerReceivedCurrency( this, amount );
	}
}
