/*
 * A slide-out store panel offering three bundle sizes of one consumable for a chosen weapon. Show
 * hides the paired opposite panel, loads the three sorted store items, fills the price and
 * quantity labels, pauses the time scale, activates the panel and tweens it from its hidden to its
 * shown position at the caller's y. currentWeapon acts as the open flag: Hide tweens the panel
 * back and then calls itself unanimated, which clears the flag and deactivates the object. The
 * BuySlot methods check funds, buy, hide and run the onBuy callback, or open the coin purchase
 * panel when funds are short.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuyWeaponPanel : MonoBehaviour 
{
	public UILabel buyQtyLabel1;
	public UILabel buyQtyLabel2;
	public UILabel buyQtyLabel3;
	public UILabel buyCostLabel1;
	public UILabel buyCostLabel2;
	public UILabel buyCostLabel3;
	public AnchorSide anchorSide;
	const float X_OFFSET_FROM_BUTTON = 130f;
	const float X_HIDDEN_OFFSET_FROM_BUTTON = -360f;
	public Vector3 hiddenLocalPosition;
	public Vector3 shownLocalPosition;

	/// <summary>
	/// The panel on the other side; Show hides it first so the two are not open together.
	/// </summary>
	public BuyWeaponPanel oppositeBuyWeaponPanel;

	TweenPosition tween;

	/// <summary>
	/// Null while closed; a value marks the panel as open for that weapon, and both Show and Hide
	/// test it.
	/// </summary>
	GrenadeManager.GrenadeType? currentWeapon;
	List<ConsumableItem> storeItems;

	Action onBuy;

	void Awake()
	{
		tween = GetComponent<TweenPosition>();
	}

	void Start()
	{
		// Refreshes the price colors after an in-app purchase changes the wallet.
		InAppPurchase.OnPurchaseListener += new Action(UpdatePriceLabelColors);
	}

	public void ShowWeaponInfo()
	{
		// Needs an open panel; on a closed one currentWeapon.Value throws
		// InvalidOperationException.
		Menu.instance.ShowWeaponLevelDialog(currentWeapon.Value, false, true);
	}

	public void Show(GrenadeManager.GrenadeType weapon, InventoryManager.ComsumableType consumableType, float yOffset, Action onBuyCallback)
	{
		oppositeBuyWeaponPanel.Hide(true);
		// Switching weapon while open: hide with animation, and the completion handler re-enters
		// Show once currentWeapon has been cleared.
		if (currentWeapon != null)
		{
			// don't do anything if it's the same weapon
			if (currentWeapon.Value == weapon)
			{
				return;
			}
			
			// otherwise hide myself and then call this method again
			Hide(true, delegate {
				Show(weapon, consumableType, yOffset, onBuyCallback);
			});
			return;
		}

		storeItems = GetStoreItems(consumableType);
		currentWeapon = weapon;
		onBuy = onBuyCallback;

		// The panel has three fixed slots; GetStoreItems trims any extras, so this branch is taken
		// only when fewer than three match.
		if (storeItems.Count != 3)
		{
			Debug.LogError("Attempted to open BuyWeaponPanel with ConsumableType '" + consumableType.ToString() + "' for which 3 ConsumableItems could NOT be found");
			Hide(true);
			return;
		}

		//prices are [0], [1], [2]
		ConsumableItem item = storeItems[0];
		buyCostLabel1.text = storeItems[0].GetCurrentPrice().ToString();
		buyQtyLabel1.text = storeItems[0].numberOfConsumables.ToString();
		buyCostLabel2.text = storeItems[1].GetCurrentPrice().ToString();
		buyQtyLabel2.text = storeItems[1].numberOfConsumables.ToString();
		buyCostLabel3.text = storeItems[2].GetCurrentPrice().ToString();
		buyQtyLabel3.text = storeItems[2].numberOfConsumables.ToString();
		// Colors each price red or white against the current coin count.
		UpdatePriceLabelColors();

		// Enter the Pause Menu
		GameController.PauseTimeScale();

		// Show
		gameObject.SetActiveRecursively(true);

		// Only y follows the caller; x and z come from the hidden and shown positions set on the
		// component.
		Vector3 ourFrom = hiddenLocalPosition;
		ourFrom.y = yOffset;
		Vector3 ourTo = shownLocalPosition;
		ourTo.y = yOffset;
		if (tween != null)
		{
			tween.from = ourFrom;
			tween.to = ourTo;
			// Drops any completion left by an earlier Hide, so finishing the show tween does not
			// close the panel again.
			tween.onFinished = null;
			tween.Reset();
			tween.Play(true);
		}
	}

	public void UpdatePriceLabelColors()
	{
		// All three prices are measured against the coin count; any price above it turns red.
		int gold = InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Coins);

		// For some reason this method gets called before Show().
		// To keep it from throwing errors, this condition is needed. 
		if (storeItems == null || storeItems[0] == null)
		{
			return;
		}
		if (storeItems[0].GetCurrentPrice() > gold)
		{
			buyCostLabel1.color = Color.red;
		} else {
			buyCostLabel1.color = Color.white;
		}
		if (storeItems[1].GetCurrentPrice() > gold)
		{
			buyCostLabel2.color = Color.red;
		} else {
			buyCostLabel2.color = Color.white;
		}
		if (storeItems[2].GetCurrentPrice() > gold)
		{
			buyCostLabel3.color = Color.red;
		} else {
			buyCostLabel3.color = Color.white;
		}
	}

	public void Hide(bool animated=true, Action completionHandler=null)
	{
		// Already closed: nothing to animate, so the completion handler runs at once and chained
		// calls still continue.
		if (currentWeapon == null)
		{
			if (completionHandler != null)
			{
				completionHandler();
			}
			return;
		}
		if (animated)
		{
			Vector3 ourFrom = shownLocalPosition;
			// Keeps the current y so the panel slides straight back out from where Show placed it.
			ourFrom.y = transform.localPosition.y;
			Vector3 ourTo = hiddenLocalPosition;
			ourTo.y = transform.localPosition.y;
			if (tween)
			{
				tween.from = ourFrom;
				tween.to = ourTo;
				tween.Reset();
				tween.Play(true);
				// When the hide tween ends it re-enters Hide unanimated, which clears
				// currentWeapon and deactivates the panel, then the caller's handler runs.
				tween.onFinished = delegate (UITweener tweener) {
					Hide(false);
					if (completionHandler != null)
					{
						completionHandler();
					}
				};
			}
		} else {
			// Clearing currentWeapon marks the panel closed for later Show and Hide calls.
			currentWeapon = null;
			gameObject.SetActiveRecursively(false);

			if (completionHandler != null)
			{
				completionHandler();
			}
		}
	}

	void BuySlot1()
	{
		// Relies on storeItems holding three items, which a Show that passed the count check
		// provides.
		BuyItem(storeItems[0]);
	}
	
	void BuySlot2()
	{
		BuyItem(storeItems[1]);
	}
	
	void BuySlot3()
	{
		BuyItem(storeItems[2]);
	}

	void CloseClicked()
	{
		Hide();
	}

	List<ConsumableItem> GetStoreItems(InventoryManager.ComsumableType consumableType)
	{
		// Collects every ConsumableItem of the requested type, sorts them by ConsumableItem's own
		// ordering and drops from the end until three remain; e.g. five matches keep sorted
		// positions 0 to 2.
		List<StoreItem> allStoreItems = StoreManager.instance.GetStoreItems();
		List<ConsumableItem> associatedItems = new List<ConsumableItem>(3);
		foreach(StoreItem storeItem in allStoreItems)
		{
			ConsumableItem consumable = storeItem as ConsumableItem;
			if (consumable == null)
			{
				continue;
			}
			if (consumable.consumableType == consumableType)
			{
				associatedItems.Add(consumable);
			}
		}
		associatedItems.Sort();

		// make sure there are only 3 supported!
		while (associatedItems.Count > 3)
		{
			associatedItems.RemoveAt(associatedItems.Count - 1);
		}
		return associatedItems;
	}

	bool CanBuyItem(ConsumableItem item)
	{
		// can ALWAYS buy items that use real currency
		if (!item.usesInGameCurrency)
		{
			return true;
		}
		
		//conditionally buy in-game items
		InventoryManager.ComsumableType InventoryType = item.currencyUsed;
		// In-game items need at least the current price in the currency they name; price 100 with
		// 100 on hand passes.
		int currencyOnHand = InventoryManager.instance.GetItemCount(InventoryType);
		return (currencyOnHand >= item.GetCurrentPrice());
	}
	
	void BuyItem(ConsumableItem item)
	{
		if (CanBuyItem(item))
		{
			// Buys, records the purchase and starts the hide; the mallet sound and the callback
			// then run without waiting for the hide tween to finish.
			StoreManager.instance.purchaseItem(item, InventoryManager.PurchaseType.InGameCurrency);
			LifetimeStatsTracker.instance.IncrementGoodsPurchased();
						
			Hide();
			
			if (item.consumableType == InventoryManager.ComsumableType.Mallets)
			{
				SoundManager.instance.PlaySoundFromResources("Sounds/Game/SndGame_thor_on_off", false, 1f, true);
			}
			// process call back
			if (onBuy != null)
				onBuy();
		} else {
			// show prompt about lacking in-game funds
			IAPPanel.instance.Show(true);
		}
	}

	public enum AnchorSide
	{
		Left,
		Right,
	}
}
