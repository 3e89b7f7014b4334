using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton kept across scene loads. It connects Yerdy messages, purchases and rewards to the
/// game's store and inventory.
/// </summary>
public class YerdyHandler : MonoBehaviour
{
	/// <summary>
	/// These names are passed to Yerdy.Init and matched against reward keys in HandleRewards, so
	/// they must stay identical.
	/// </summary>
	public const string BUCKS_NAME = "Rubies";
	public const string COINS_NAME = "Coins";
	
	private const string PLACEMENT = "default";
	
	private const string SETUP_PRE_YERDY_USER = "SetupPreYerdyUser";
	
	private bool blockPullMessages = false;
	
	private static YerdyHandler s_Instance = null;
	public static YerdyHandler Instance
	{
		get{ return s_Instance; }
	}
	
	
	// ===========================================================================
	// Methods
	// ===========================================================================
	
	public static Dictionary<string, int> CurrencyDict(int bucks, int coins = 0)
	{
		Dictionary<string, int> dict = new Dictionary<string, int>();
		dict.Add(BUCKS_NAME, bucks);
		dict.Add(COINS_NAME, coins);
		return dict;
	}
	
	
	// ===========================================================================
	// MonoBehaviour Functions
	// ===========================================================================

	void Awake()
	{
		// "Instance.Awake" is the true Awake function for this instance.
		// The gameObject this scripts is attached to may be destoyed if another instance exists in the scene.
		// When Awake returns, if no instance exists, the next Awake function by execution order will execute
		
		if(s_Instance != null)
		{
			// A duplicate instance destroys itself before subscribing, so each callback is
			// registered only once.
			Destroy(gameObject);
			return;
		}
		
		s_Instance = this;
		DontDestroyOnLoad(gameObject);
		
		//------
		SetAndroidPlatform();
		
		// enable logging to the console
		if (Debug.isDebugBuild)
			Yerdy.SetLogLevel(Yerdy.LogLevel.DEBUG);

		// The platform and log level are set before this call.
		Yerdy.Init("YOUR_YERDY_APP_HANDLE", BUCKS_NAME, COINS_NAME, null, null, null, null);
		Yerdy.ShouldShowAnotherMessageAfterUserCancel = false;

		// subscribe to the Yerdy callbacks of interest
		YerdyCallbacks.YerdyConnected    += YerdyConnected;
		YerdyCallbacks.HandleInAppPurchase += HandleInAppPurchase;
		YerdyCallbacks.HandleItemPurchase+= HandleItemPurchase;
		YerdyCallbacks.HandleRewards     += HandleRewards;
		
		// check if user is a pre-Yerdy user
		if (!PlayerPrefs.HasKey(SETUP_PRE_YERDY_USER))
		{
			// The PlayerPrefs flag limits this check to one run. CheckPreYerdyUser sets the flag
			// whether or not the user turns out to be pre-Yerdy.
			StartCoroutine(CheckPreYerdyUser());
		}

	}
	
	void Start ()
	{
		
	}
	
	void OnDestroy()
	{
		YerdyCallbacks.YerdyConnected    -= YerdyConnected;
		YerdyCallbacks.HandleInAppPurchase -= HandleInAppPurchase;
		YerdyCallbacks.HandleItemPurchase-= HandleItemPurchase;
		YerdyCallbacks.HandleRewards     -= HandleRewards;
	}
	
	
	private void SetAndroidPlatform()
	{
		// "Google" also configures license checking with the public key. Any value other than
		// Google or Amazon logs an error and falls back to AUTO.
		switch (GameConstants.app_platform)
		{
		case "Google":
			Yerdy.SetAndroidPlatform(Yerdy.AndroidPlatform.GOOGLE);
			Yerdy.ConfigureGoogleLVL(GameConstants.googlePublicKey);
			break;
		case "Amazon":
			Yerdy.SetAndroidPlatform(Yerdy.AndroidPlatform.AMAZON);
			break;
		default:
			Debug.LogError("GameConstants.app_platform configured incorrectly for Android build");
			// this code should not be expected to run
			Yerdy.SetAndroidPlatform(Yerdy.AndroidPlatform.AUTO);
		break;
		}
	}

	// Set the user as a pre-Yerdy user, if applicable
	private IEnumerator CheckPreYerdyUser()
	{
		// need to wait for inventory manager since currency counts get saved in it
		if (KeychainPrefs.HasKey("pRfInit" + GameConstants.app_platform))
		{
			// Polls each frame until the inventory exists, then waits two more frames before
			// reading counts.
			while (InventoryManager.instance == null)
			{
				yield return null;
			}
			// need extra frames for Inventory Manager to finish its Awake()
			yield return null;
			yield return null;

			int bucks = InventoryManager.instance.GetItemCount(InventoryManager.ComsumableType.Bucks);
			int coins = InventoryManager.instance.GetItemCount(InventoryManager.ComsumableType.Coins);
			
			Yerdy.SetUserAsPreYerdy(CurrencyDict(bucks, coins));
		}
		
		PlayerPrefs.SetInt(SETUP_PRE_YERDY_USER, 1);
	}
	
	void YerdyConnected()
	{
		// A new connection lifts the block set after a shown message.
		blockPullMessages = false;
	}
	
	public bool IsMessageAvailable()
	{
		// After a message has been shown, this stays false until YerdyConnected runs again.
		return (!blockPullMessages && Yerdy.IsMessageAvailable(PLACEMENT));
	}

	public System.Collections.IEnumerator ShowMessage()
	{
		if( Yerdy.IsMessageAvailable(PLACEMENT) )
		{
			bool showing = false;
			// Cleared by the dismiss callback to end the wait loop. If ShowMessage returns false,
			// the loop never runs. The handler is always detached afterwards.
			Action<string> didDismiss = (placement) => 
			{
				showing = false;
			};
			YerdyCallbacks.DidDismissMessage += didDismiss;

			showing = Yerdy.ShowMessage(PLACEMENT);
			
			while (showing)
			{
				yield return null;
			}			

			YerdyCallbacks.DidDismissMessage -= didDismiss;
			
			blockPullMessages = true;
		}
	}
	
	// when the yerdy offer buy button is clicked
	void HandleInAppPurchase(string productIdentifier)
	{
		// This is set before the product lookup, so loading continues even when the product is not
		// found.
		LoadingScript.GetInstance.continueLoading = true;
		
		// Success and cancel intentionally do nothing here.
		InAppPurchase.OnPurchaseSuccessfull successFunc = () => {
		};

		InAppPurchase.OnPurchaseCancel cancelFunc = () => {
		};
		
		// assume the product key passed in is valid
		StoreItem storeItem = StoreManager.instance.GetProductAmbiguousKey(productIdentifier);
		if (storeItem == null)
		{
			Debug.LogError("Unable to find product for: " + productIdentifier);
			return;
		}


		InAppPurchase.instance.StartPurchase(storeItem, successFunc, cancelFunc, null);
		
		// we don't do any inventory handling here because the card could have been
		// purchased with Rubies
	}
	
	// item purchase attempted
	void HandleItemPurchase(string itemName)
	{
		// no-op
	}
	
	// grant rewards
	void HandleRewards(Dictionary<string, int> rewards)
	{
		// go through each currency/amount pair and give the specified amount of that currency (reward)
		foreach (KeyValuePair<string, int> pair in rewards)
		{
			string currencyName = pair.Key;
			int    amount       = pair.Value;
	
			// Names other than the two currencies are parsed as consumable type names; names that
			// do not match are skipped. Amounts are passed through unchanged.
			if (currencyName == BUCKS_NAME)
			{
				InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, amount, InventoryManager.TransactionType.Earned, true);
			}
			else if (currencyName == COINS_NAME)
			{
				InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, amount, InventoryManager.TransactionType.Earned, true);
			}
			else
			{
				// look for a consumable that matches the name
				InventoryManager.ComsumableType consumableType;
				if (EnumUtil.TryParse<InventoryManager.ComsumableType>(currencyName, out consumableType))
				{
					InventoryManager.instance.AddItemCount(consumableType, amount, InventoryManager.TransactionType.Earned, true);
				}
			}
		}
		
	}
	
}
