/*
 * Keeps the player's inventory in KeychainPrefs, keyed by enum names or product keys, and tracks
 * the equipped item per equipment type in memory, backed by an "EQUIPPED." key. Counts change
 * through the AddItemCount overloads. The enum overload for consumables writes through the string
 * overload, which fires the registered change delegates, then refreshes registered labels and
 * listeners and reports positive earned coins or bucks to an analytics call. PurchaseItem routes a
 * store item to the right grant by its runtime type, then saves KeychainPrefs. Equipment state is
 * built lazily from the StoreManager product list by InitializeEquipped, which several getters
 * call first.
 */
using UnityEngine;
using System.Security;
using System.Collections.Generic;


// Put this class on a gameobject "InventoryManager", and place in the scene for single player mode
public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Takes no arguments, so subscribers read the counts themselves after being told something
    /// changed.
    /// </summary>
    public delegate void OnConsumableChanged();
    public delegate void OnEquipChanged(StoreItem item);
    /// <summary>
    /// Combined with GameConstants.app_platform, so the starting stock is granted once per platform
    /// value.
    /// </summary>
    public const string PREFS_INITIALIZED_PREFIX = "pRfInit";
    public static InventoryManager instance;

    private static string NO_ADS_KEY = "NoAdsPurchased";
    private static string DOUBLE_COINS_KEY = "DoubleCoinsIAP";
    OnEquipChanged equipChangeDelegate;

    /// <summary>
    /// Static shortcut that needs instance set by Awake. It reads the count stored under the enum
    /// member's name.
    /// </summary>
    public static int GetConsumableCount(ComsumableType key)
    {
        return instance.GetItemCount(key.ToString());
    }

    public void Awake()
    {
        // A second copy destroys itself, keeping one inventory across scene loads.
        if(instance !=null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
    }
	
    private void Start()
    {
        // The marker is written after the three grants, so the starting stock is added only while
        // the marker is missing.
        if (!KeychainPrefs.HasKey(PREFS_INITIALIZED_PREFIX + GameConstants.app_platform)) 
        {
            AddItemCount(ComsumableType.Coins, GameConstants.START_COINS_AMOUNT, TransactionType.Earned);
            AddItemCount(ComsumableType.TNTs, GameConstants.START_TNT_AMOUNT, TransactionType.Earned);
            AddItemCount(ComsumableType.Focusin, GameConstants.START_CATNIP_AMOUNT, TransactionType.Earned);
            KeychainPrefs.SetInt(PREFS_INITIALIZED_PREFIX + GameConstants.app_platform, 1);
        }

        InitializeEquipped();

        AddItemCount(ComsumableType.Coins, 0, TransactionType.Earned); // this is just to refresh the coins display
	}

    bool initialized = false;

    public void SetEquipChangeDelegate(OnEquipChanged del) {
        equipChangeDelegate = del;
    }

    /// <summary>
    /// Maps each equip type to its current item, trial equips included. InitializeEquipped fills it
    /// from the saved keys and defaults.
    /// </summary>
    Dictionary<StoreManager.EquipType, StoreItem> equipTypeToEquipped = new Dictionary<StoreManager.EquipType, StoreItem>();
    public Dictionary<StoreManager.EquipType, EquipableItem> defaultEquipment = new Dictionary<StoreManager.EquipType, EquipableItem>();
    /// <summary>
    /// Only non-trial equips go here, so EquipDefault can restore the player's own choice after a
    /// trial.
    /// </summary>
    public Dictionary<StoreManager.EquipType, EquipableItem> lastEquipped = new Dictionary<StoreManager.EquipType, EquipableItem>();

    public List<StoreItem> products;

    public void InitializeEquipped()
    {
        if (StoreManager.instance) // this is only here in case we change to remove StoreManager from scene
        {
            // The flag is set only when StoreManager exists, so a call without it does nothing and
            // a later call tries again.
            if (initialized)
                return;

            initialized = true;

            Dictionary<string, StoreItem> productList = StoreManager.instance.GetProductList();
            foreach (KeyValuePair<string, StoreItem> keyPair in productList)
            {
                var item = keyPair.Value;
                if (item is EquipableItem)
                {
                    EquipableItem equipItem = ((EquipableItem)item);
                    if (equipItem.isDefault)
                    {
                        // If several defaults share a type, the last one in the product list's
                        // enumeration order is kept here.
                        defaultEquipment[equipItem.equipType()] = equipItem;
                    }

                    // initialize equipped items
                    if (KeychainPrefs.HasKey(EquippedKey(equipItem.equipType())))
                    {
                        string val = KeychainPrefs.GetString(EquippedKey(equipItem.equipType()));
                        if (val == equipItem.productKey)
                        {
                            // Remove-then-Add is needed because Dictionary.Add throws when the key
                            // already exists.
                            if (equipTypeToEquipped.ContainsKey(equipItem.equipType()))
                            {
                                equipTypeToEquipped.Remove(equipItem.equipType());
                            }
                            equipTypeToEquipped.Add(equipItem.equipType(), item);
                        }
                    }
                    else
                    {
                        // set the default to being equipped
                        if (equipItem.isDefault && !equipTypeToEquipped.ContainsKey(equipItem.equipType()))
                        {
                            // With nothing saved for the type, the first default seen is equipped.
                            // The ContainsKey check keeps a second default from being added.
                            equipTypeToEquipped.Add(equipItem.equipType(), item);
                        }
                    }
                }
            }
        }
        else
        {
            UtilScript.LogError("Couldn't initialize equipped items as i couldn't find a StoreManager instance");
        }
    }

    /// <summary>
    /// Fired by the string AddItemCount only when isConsumable is true. The Contains checks keep
    /// each delegate registered at most once.
    /// </summary>
    List<OnConsumableChanged> consumableChangeDelegates = new List<OnConsumableChanged>();

    public void AddConsumableChangeDelegate(OnConsumableChanged del)
    {
        if (!consumableChangeDelegates.Contains(del))
            consumableChangeDelegates.Add(del);
    }

    public void RemoveConsumableChangeDelegate(OnConsumableChanged del)
    {
        if (consumableChangeDelegates.Contains(del))
            consumableChangeDelegates.Remove(del);
    }

    /// <summary>
    /// Per consumable type, the labels and listeners that the enum AddItemCount pushes new totals
    /// to.
    /// </summary>
    Dictionary<ComsumableType, List<UILabel>> consumableDisplaysNGUI = new Dictionary<ComsumableType, List<UILabel>>();
    Dictionary<ComsumableType, List<InventoryListener>> inventoryListeners = new Dictionary<ComsumableType, List<InventoryListener>>();

    public StoreItem GetCurrentlyEquipped(StoreManager.EquipType equipType)
    {
        // InitializeEquipped returns at once after its first successful run, so a type with no
        // saved or default item still yields null.
        if (!equipTypeToEquipped.ContainsKey(equipType))
            InitializeEquipped();

        if (equipTypeToEquipped.ContainsKey(equipType))
        {
            return equipTypeToEquipped[equipType];
        }
        else
        {
            UtilScript.Log("No equipped item of type " + equipType + " found!");
            return null;
        }
    }

    public void EquipDefault(StoreManager.EquipType equipType)
    {
        // An empty map is taken as the sign that equipment has not been built yet.
        if(equipTypeToEquipped.Count == 0)
            InitializeEquipped();

        // lastEquipped wins over the default. If neither holds the type, the indexer throws
        // KeyNotFoundException.
        if (lastEquipped.ContainsKey(equipType))
        {
            EquipItem(lastEquipped[equipType], false);
        }
        else
        {
            EquipItem(defaultEquipment[equipType], false);
        }
    }

    public bool IsEquipped(StoreItem storeItem)
    {
        if (equipTypeToEquipped.Count == 0)
            InitializeEquipped();

        // Matches by value, so any item equipped under any type counts, including a trial equip.
        if (equipTypeToEquipped.ContainsValue(storeItem))
            return true;

        return false;
    }

    public void EquipItem(StoreItem storeItem, bool isTrial = false)
    {
        // Non-equipable items are ignored without notice.
        if (storeItem is EquipableItem)
        {
            var equipItem = ((EquipableItem)storeItem);

            if (equipTypeToEquipped.ContainsKey(equipItem.equipType()))
            {
                equipTypeToEquipped.Remove(equipItem.equipType());
            }

            equipTypeToEquipped.Add(equipItem.equipType(), storeItem);

            if (!isTrial)
            {
                if (lastEquipped.ContainsKey(equipItem.equipType()))
                {
                    lastEquipped.Remove(equipItem.equipType());
                }
                lastEquipped.Add(equipItem.equipType(), equipItem);
            }

            // The saved key is written for trial equips as well, so InitializeEquipped on a later
            // run restores whichever item was equipped last.
            KeychainPrefs.SetString(EquippedKey(equipItem.equipType()), storeItem.productKey);

            if (equipChangeDelegate != null)
                equipChangeDelegate(storeItem);
        }
    }

    private string EquippedKey(StoreManager.EquipType equipType)
    {
        return "EQUIPPED." + equipType;
    }

    /// <summary>
    /// Counts are stored under the member name via ToString, so renaming a member loses access to
    /// its saved count.
    /// </summary>
    [System.Serializable]
    public enum ComsumableType
    {
        None = 0,

        Coins = 1,
        Spins = 2,
        Resurrects = 3,
        Bucks = 4,
        Molotovs = 5,
        Bombs = 6,
        TNTs = 7,
        Grenades = 8,
        Nukes = 9,
        Mallets = 10,
        RepairKits = 11,
        ElecFence = 12,
        OilBarrel = 13,
        Wrenches = 14,
        FlameBale = 15,
        Haybale = 16,
        Plunger = 17,
        Darts = 18,
        NinjaStar = 19,
        BossNuke = 20,
        Focusin = 21,
    }

    [System.Serializable]
    public enum UpgradeableType
    {
        CoinBursts = 0,
        CoinVacuum,
        ShadowMode,
        Invulnerability,
        TripleValueCoins,
        MowerUpgrade,
        PogoUpgrade,
        SkateboardUpgrade,
        TricycleUpgrade,

    }
    public enum PurchaseType
    {
        RealCash = 0,
        RestoredPurchase,
        InGameCurrency,     
        Achievement,
        Level,
        SpinnerReward,
        Bundle
    }

    public enum TransactionType
    {
        Earned = 0,
        Spent,
        IAP
    }

    public enum NonStoreInventoryItems
    {
        Quarter = 0
    }

   /// <summary>
   /// Each instance converts implicitly to an int and to its ComsumableType. For example,
   /// CurrencyType.Bucks gives 0 as an int and ComsumableType.Bucks (4) as an enum. The private
   /// constructor limits instances to the two static fields.
   /// </summary>
   public sealed class CurrencyType
    {
        private readonly int Value;
        private readonly ComsumableType EnumValue;

		public static readonly CurrencyType Bucks = new CurrencyType(0, ComsumableType.Bucks);
		public static readonly CurrencyType Coins = new CurrencyType(1, ComsumableType.Coins);

		private CurrencyType(int val, ComsumableType enumVal)
		{
			this.Value = val;
            this.EnumValue = enumVal;
        }

        public static implicit operator int(CurrencyType value)
        {
            return value.Value;
        }

        public static implicit operator ComsumableType(CurrencyType value)
        {
            return value.EnumValue;
        }
    }

    public int GetItemCount(ComsumableType key)
    {
        return GetItemCount(key.ToString());
    }

    public int GetItemCount(UpgradeableType key)
    {
        return GetItemCount(key.ToString());
    }

    /// <summary>
    /// Missing keys read as 0, so an item never added counts as none.
    /// </summary>
    public int GetItemCount(string prodKey)
    {
        if (KeychainPrefs.HasKey(prodKey))
            return KeychainPrefs.GetInt(prodKey);
        else
            return 0;
    }

    public bool OwnsItem(string prodKey)
    {
        // Requires a positive count, whereas IsPurchased accepts any non-zero value.
        if (KeychainPrefs.HasKey(prodKey))
            return KeychainPrefs.GetInt(prodKey) > 0;
        else
            return false;
    }

    public void RegisterConsumableText(ComsumableType cType, UILabel spriteText)
    {
        if (!consumableDisplaysNGUI.ContainsKey(cType))
            consumableDisplaysNGUI.Add(cType, new List<UILabel>());

        // A label already registered is neither added again nor refreshed. A new one gets the
        // current count at once.
        if (!consumableDisplaysNGUI[cType].Contains(spriteText))
        {
            consumableDisplaysNGUI[cType].Add(spriteText);
            spriteText.text = GetConsumableCount(cType).ToString();
        }
    }

    public void RegisterInventoryListener(ComsumableType cType, InventoryListener invListener)
    {
        if (!inventoryListeners.ContainsKey(cType))
            inventoryListeners.Add(cType, new List<InventoryListener>());

        if (!inventoryListeners[cType].Contains(invListener))
        {
            inventoryListeners[cType].Add(invListener);
            // A new listener receives the current count immediately instead of waiting for the
            // next change.
            invListener.UpdateInventory(GetConsumableCount(cType));
        }
    }

    public void UnregisterInventoryListener(ComsumableType cType, InventoryListener invListener)
    {
        if (!inventoryListeners.ContainsKey(cType))
            return;

        if (inventoryListeners[cType].Contains(invListener))
        {
            inventoryListeners[cType].Remove(invListener);
        }
    }

    public int AddItemCount(ComsumableType key, int count, TransactionType transactionType, bool updateWidgets=true)
    {
        // Always passes isConsumable as true, so the change delegates fire before the labels and
        // listeners are updated.
        int newAmt = AddItemCount(key.ToString(), count, true);

        if(updateWidgets)
        {
            // update our score widgets
			if (consumableDisplaysNGUI.ContainsKey(key)) {
				// Labels and listeners get the new total, not the delta. For example, 120 coins
				// plus 30 shows 150.
				foreach (UILabel lbl in consumableDisplaysNGUI[key])
					lbl.text = newAmt.ToString();
			}

            // update our inventory listeners
            if (inventoryListeners.ContainsKey(key))
            {
                foreach (InventoryListener listener in inventoryListeners[key])
                    listener.UpdateInventory(newAmt);
            }
        }

        // Send Yerdy information on earned Currency
        bool CurrencyUpdate = (key == ComsumableType.Bucks || key == ComsumableType.Coins);
        // Only positive earned coins or bucks are reported. A zero refresh such as the one in
        // Start, spending, and IAP grants send nothing.
        if (CurrencyUpdate && count > 0 && transactionType == TransactionType.Earned)
        {
            Dictionary<string, int> yParams = YerdyHandler.CurrencyDict(0, 0);
            if (key == ComsumableType.Bucks)
            {
                yParams = YerdyHandler.CurrencyDict(count, 0);
            }
            else if (key == ComsumableType.Coins)
            {
                // Bucks go in the first slot and coins in the second, so 50 earned coins sends
                // CurrencyDict(0, 50).
                yParams = YerdyHandler.CurrencyDict(0, count);
            }
            Yerdy.EarnedCurrency(yParams);
        }

        return newAmt;
    }

    public void ResetInventory(ComsumableType type)
    {
        // Only listeners are told. Registered labels and change delegates are not updated here.
        KeychainPrefs.SetInt(type.ToString(), 0);
        if (inventoryListeners != null && inventoryListeners.ContainsKey(type))
        {
            foreach (InventoryListener listener in inventoryListeners[type])
                listener.UpdateInventory(0);
        }
    }

    public int AddItemCount(UpgradeableType key, int count)
    {
        // Upgrade levels share the count store but do not fire consumable delegates. The equip
        // delegate gets null to signal a change not tied to one item.
        int ret = AddItemCount(key.ToString(), count, false);

        if (equipChangeDelegate != null)
            equipChangeDelegate(null);

        return ret;
    }

    public int AddItemCount(string inventoryItemType, int count, bool isConsumable)
    {
        // Read-modify-write on the stored value: a stored 10 with count -3 saves and returns 7.
        // The sum is not clamped.
        int newCount = GetItemCount(inventoryItemType);
        KeychainPrefs.SetInt(inventoryItemType, newCount + count);


        if (isConsumable && consumableChangeDelegates != null)
        {
            foreach (OnConsumableChanged del in consumableChangeDelegates)
                del();
        }


        return newCount + count;
    }
        
    void SaveNewUpgradeValue(UpgradeableType key, float val)
    {
        // Stored beside the level count, under the type name plus "Value".
        KeychainPrefs.SetFloat(key.ToString() + "Value", val);
    }

    public float GetUpgradeValue(UpgradeableType key)
    {
        // Gated on the level count key, so it returns 0 until at least one upgrade level has been
        // added.
        if (KeychainPrefs.HasKey(key.ToString()))
            return KeychainPrefs.GetFloat(key.ToString() + "Value");
        else
            return 0;
    }
    
    public void MarkNoAdsPurchased()
    {
        KeychainPrefs.SetInt(NO_ADS_KEY, 1);
    }
    
    public void PurchaseItem(StoreItem item, PurchaseType purchaseType)
    {
        // DO THIS FIRST SO WE DON'T BASE THE BUCK COUNT WIDGET ON THE INVENTORY PROPERTIES DETERMINED BELOW
        if (item.isNoAds)
            MarkNoAdsPurchased();
        else if (item.isSimpleOffOn)
            KeychainPrefs.SetInt(item.productKey, 1);

        // These product checks run for every item type, independent of the type branches below.
        if (item.subCategory == "DoubleCoins")
            KeychainPrefs.SetInt(DOUBLE_COINS_KEY, 1);

        if (item.productKey == "EgyptIAPStarter")
        {
            KeychainPrefs.SetInt(WorldSelectPanel.EGYPT_BOUGHT_PARAM, 1);
            BearOutfits.PurchaseOutfitName(BearOutfits.OutfitName.Anubis);
            BearOutfits.PurchaseOutfitName(BearOutfits.OutfitName.Pharaoh);
            BearOutfits.PurchaseOutfitName(BearOutfits.OutfitName.Mummy);
        }

        if (item is EquipableItem)
        {
            // Equippable items are recorded as owned with a flag of 1. Equipping is left to
            // EquipItem.
            KeychainPrefs.SetInt(item.productKey, 1);
        }
        else if (item is ConsumableItem)
        {

            ConsumableItem ci = ((ConsumableItem)item);

            TransactionType type;
            // Cash and restored purchases are logged as IAP, so AddItemCount does not report them
            // as earned currency.
            if(purchaseType == PurchaseType.RealCash || purchaseType == PurchaseType.RestoredPurchase)
            {
                type = TransactionType.IAP;
            }
            else
            {
                type = TransactionType.Earned;
            }

            AddItemCount(ci.consumableType, ci.numberOfConsumables, type);
            AddItemCount(ci.consumableType2, ci.numberOfConsumables2, type);

            ItemBoughtMission.ItemBought b1 = new ItemBoughtMission.ItemBought();
            b1.Amount = ci.numberOfConsumables;
            b1.Type = ci.consumableType;

            ItemBoughtMission.ItemBought b2 = new ItemBoughtMission.ItemBought();
            b2.Amount= ci.numberOfConsumables2;
            b2.Type = ci.consumableType2;
        }
        else if (item is UpgradeItem)
        {
            UpgradeItem ui = ((UpgradeItem)item);
            // AddItemCount returns the new level, so the first purchase gives 1 and reads
            // levelBoosts[0]. levelBoosts needs an entry for every reachable level.
            int upgradeLevel = AddItemCount(ui.upgradableType, 1);

            SaveNewUpgradeValue(ui.upgradableType, ui.levelBoosts[upgradeLevel - 1]);
        }
        else
        {
            // Any other item is stored as a simple owned flag.
            KeychainPrefs.SetInt(item.productKey, 1); 
        }
        // Persists everything set above in one save.
        KeychainPrefs.Save();
    }

    public bool IsPurchased(string key)
    {
        if (KeychainPrefs.HasKey(key)) {
            // Any non-zero value counts, unlike OwnsItem, which needs a positive count.
            return KeychainPrefs.GetInt(key) != 0;
        }

        return false;
    }

    public bool IsNoAdsPurchased() {
        if (KeychainPrefs.HasKey(NO_ADS_KEY))
            return KeychainPrefs.GetInt(NO_ADS_KEY) == 1;
        return false;
    }

    public bool IsDoubleEarnedCoinsBought()
    {
        return (KeychainPrefs.GetInt(DOUBLE_COINS_KEY, 0) == 1);
    }

    public void AchievementComplete(StoreItem item)
    {
        // Consumables are granted on every completion. Other items are granted only when not yet
        // owned, so repeats do not re-grant.
        if (item.isConsumable || !OwnsItem(item.productKey))
            PurchaseItem(item, PurchaseType.Achievement);

        if("Amazon" == GameConstants.app_platform)
            System.GC.Collect();
    }
}
