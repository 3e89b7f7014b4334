/*
 * Persistent offerwall entry point that keeps one handler per network, picks among them using a
 * remotely set order, and passes earned currency to the game through earnedCurrency. Start creates
 * the Tapjoy, SponsorPay and Aarki handlers, so GetOrder and ShowOffers need it to have run.
 * ShowOffers opens only the first configured network and records it for the next ordering.
 */
using System.Collections.Generic;
using UnityEngine;

public class BrinerexOfferwallManager : MonoBehaviour
{
	public static BrinerexOfferwallManager instance;
	public static EarnedCurrency earnedCurrency;

	private Dictionary<string, AbstractOfferwallHandler> offerwallHandlers;

	public delegate void EarnedCurrency( int amount );

	void Awake()
	{
		if( instance != null )
		{
			GameObject.Destroy( gameObject );
			return;
		}

		instance = this;
		DontDestroyOnLoad( gameObject );
	}

	void Start()
	{
		offerwallHandlers = new Dictionary<string, AbstractOfferwallHandler>();
		offerwallHandlers[ NameTapjoy ] = gameObject.AddComponent<TapjoyOfferwallHandler>();
		offerwallHandlers[ NameSponsorpay ] = gameObject.AddComponent<SponsorPayOfferwallHandler>();
		offerwallHandlers[ NameAarki ] = gameObject.AddComponent<AarkiOfferwallHandler>();
	}

	public bool CanShowOffers()
	{
		if( BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.AMAZON ) { return false; }
		if( Application.internetReachability == NetworkReachability.NotReachable ) { return false; }
		if( !ParseAdsService.GetInstance.GetSetting<bool>( true, "OfferwallSettings", "enabled" ) ) { return false; }

		// True when at least one configured handler is left after ordering and filtering.
		if( GetOrder().GetEnumerator().MoveNext() ) { return true; }

		return false;
	}

	public void ShowOffers()
	{
		if( !CanShowOffers() ) { return; }

		foreach( var service in GetOrder() )
		{
			offerwallHandlers[ service ].ShowOffers();
			// The break limits this to the first network in the order, and the saved name is
			// passed to BrinerexAdLibUtil.GetOrder as lastNetwork on the next call.
			PlayerPrefs.SetString( LastShownPrefsKey, service );
			break;
		}
	}

	private const string LastShownPrefsKey = "BrinerexOfferwallManager.LastShown";

	private const string NameAarki = "Aarki";
	private const string NameSponsorpay = "SponsorPay";
	private const string NameTapjoy = "Tapjoy";

	private IEnumerable<string> GetOrder( bool includingUnconfigured = false )
	{
		ParseAdsService pads = ParseAdsService.GetInstance;
		var originalOrder = pads.GetListSetting<string>(    new List<string>{ NameTapjoy, NameSponsorpay, NameAarki },
		                                                    "OfferwallSettings", "Order" );

		var performRoundRobin = pads.GetSetting<bool>( true, "OfferwallSettings", "RoundRobin" );

		var lastNetwork = PlayerPrefs.GetString( LastShownPrefsKey );
		var ordered = BrinerexAdLibUtil.GetOrder( originalOrder, performRoundRobin, lastNetwork );

		// Names from the remote list that have no handler are dropped, and so are handlers whose
		// keys are missing unless includingUnconfigured is true.
		var ret = new List<string>();
		foreach( var service in ordered )
		{
			AbstractOfferwallHandler handler;
			if( offerwallHandlers.TryGetValue( service, out handler ) )
			{
				if( handler.ApiKeysConfigured || includingUnconfigured )
				{
					ret.Add( service );
				}
			}
		}

		return ret;
	}

	public void HandlerReceivedCurrency( AbstractOfferwallHandler handler, int amount )
	{
		// Zero or negative amounts, such as a small SponsorPay delta rounded down to 0, are
		// dropped without notice.
		if( amount <= 0 ) { return; }
		if( earnedCurrency != null )
		{
			earnedCurrency( amount );
		}
		else
		{
			Debug.LogError( "BrinerexOfferwallManager.earnedCurrency not set.  FIX THIS NOW!!!" );
		}
	}
}
