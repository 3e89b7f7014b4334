/*
 * Awards coins and animates coin pickups drawn from a pool. Init gathers every GameDropItem child,
 * groups them by key into available and in-use lists, and deactivates them. DropCoinHelper doubles
 * the amount when double coins is owned, counts it in lifetime and round stats, credits it (after
 * the HUD's popup delay when a HUD exists), plays a sound, and either fires a particle burst or
 * takes up to seven pooled items to spawn. Collected items come back through CollectDropItem,
 * which moves them from in-use back to available.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoinManager : MonoBehaviour {

    public enum DropStyle { Phys, Script, Particles }
    public enum DropItemType { Coin };

    /// <summary>
    /// Set in Awake with no duplicate check, so the last CoinManager to wake is the one used.
    /// </summary>
    public static CoinManager instance;

    /// <summary>
    /// Lets DropItems build the pools itself when it is called before Start has run.
    /// </summary>
    bool inited;

    public string[] coinDropSounds = new string[] {
        "Sounds/Game/SndGame_coin_multi"
    };


    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Init();
    }

    void Init()
    {
        inited = true;

        // instantiate the coin pools
        foreach(GameDropItem coin in GetComponentsInChildren<GameDropItem>())
        {
            // A key's two lists are created the first time a child with that key is found.
            if (!coinsAvail.ContainsKey(coin.key))
            {
                coinsAvail.Add(coin.key, new List<GameDropItem> { });
                coinsInUse.Add(coin.key, new List<GameDropItem> { });
            }

            coinsAvail[coin.key].Add(coin);
            coin.Inactivate();
            // Pooled items start hidden; Spawn brings one back when it is dropped.
            coin.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Per key, an item sits in the available list until PlayIndividualDropItem takes it and in the
    /// in-use list until CollectDropItem returns it.
    /// </summary>
    Dictionary<DropItemType, List<GameDropItem>> coinsAvail = new Dictionary<DropItemType, List<GameDropItem>> { };
    Dictionary<DropItemType, List<GameDropItem>> coinsInUse = new Dictionary<DropItemType, List<GameDropItem>> { };

    public void AddCoins(int coins)
    {
        // Mission listeners hear of the gain before the coins reach the inventory and the coin
        // stats.
        MissionManager.Singleton.BroadcastMessage("OnCollected", coins, SendMessageOptions.DontRequireReceiver);
        // The cast converts by numeric value, so this relies on CurrencyType.Coins matching the
        // coins consumable type's value.
        InventoryManager.instance.AddItemCount(
            (InventoryManager.ComsumableType)InventoryManager.CurrencyType.Coins,
            coins,
            InventoryManager.TransactionType.Earned,
            true);
        CoinsStatTracker.instance.AddCoins(coins);
    }

    IEnumerator AddCoinsAfter(int amt, float wait)
    {
        yield return new WaitForSeconds(wait);
        AddCoins(amt);
    }

    public void DropCoinHelper(
        Vector3 pos, int amt, DropStyle dropStyle = DropStyle.Phys, float scale = 1, AudioSource audioSrc = null, float soundDelay = 0.4f)
    {
        // Zero or negative amounts do nothing: no stats, coins, sound or drop.
        if (amt <= 0)
        {
            return;
        }

        // Doubling comes before stats and crediting, so a 4-coin drop with double coins records
        // and credits 8.
        if (InventoryManager.instance.IsDoubleEarnedCoinsBought())
        {
            amt *= 2;
        }
        LifetimeStatsTracker.instance.IncrementEarnedCoins(amt);
        RoundStatsTracker.instance.IncrementEarnedCoins(amt);

        if (Hud.instance != null)
        {
            if (amt > 5)
            {
                // The HUD call returns the wait in seconds before the coins are credited, so the
                // total updates after the popup; more than 5 coins uses the big popup.
                StartCoroutine(AddCoinsAfter(amt, Hud.instance.ShowBigCoinCountWon(pos, amt)));
            }
            else
            {
                StartCoroutine(AddCoinsAfter(amt, Hud.instance.ShowCoinCountWon(pos, amt)));
            }
        }
        else
        {
            AddCoins(amt);
        }



        // sounds & visuals
        if (dropStyle == CoinManager.DropStyle.Particles)
        {
            // Burst size by amount: above 10 uses Coins15, 7 to 10 Coins10, 1 to 6 Coins5; this
            // path plays no sound here and spawns no pooled items.
            if (amt > 10)
            {
                PlayDropParticles(pos, GrenadeManager.GrenadeType.Coins15, soundDelay);
            }
            else if (amt > 6)
            {
                PlayDropParticles(pos, GrenadeManager.GrenadeType.Coins10, soundDelay);
            }
            else
            {
                PlayDropParticles(pos, GrenadeManager.GrenadeType.Coins5, soundDelay);
            }
        }
        else // regular
        {
            if (amt < 5)
            {
                // Under 5 coins plays the single coin sound, otherwise the multi sound; volume is
                // 0.7 with no audio source given and 1.0 with one.
                SoundManager.instance.PlaySoundFromResourcesDelayed("Sounds/Game/SndGame_coin", audioSrc, soundDelay, true,
                    audioSrc == null ? 0.7f : 1.0f);
            }
            else
            {
                SoundManager.instance.PlaySoundFromResourcesDelayed("Sounds/Game/SndGame_coin_multi", audioSrc, soundDelay, true,
                    audioSrc == null ? 0.7f : 1.0f);
            }

            DropItems(pos, DropItemType.Coin, amt, dropStyle, scale);
        }
    }

    public void DropItems(Vector3 pos, DropItemType key, int count = 1, DropStyle dropStyle = DropStyle.Phys, float scale = 1)
    {
        if (!inited)
        {
            Init();
        }


        // Clamped so at least 1 and at most 7 items spawn whatever the amount; e.g. 20 coins shows
        // 7 items while all 20 are credited.
        for (int i = 0; i < Mathf.Clamp(count, 1, 7); i++)
        {
            // Stops early once the pool for this key is empty, so fewer items may appear.
            if (coinsAvail[key].Count == 0)
            {
                return; // none left
            }

            PlayIndividualDropItem(pos, key, dropStyle, scale);
        }
    }

    public void PlayIndividualDropItem(Vector3 pos, DropItemType key, DropStyle dropStyle = DropStyle.Phys, float scale = 1)
    {
        // update the pools
        GameDropItem item = coinsAvail[key][0];
        coinsInUse[key].Add(item);
        coinsAvail[key].Remove(item);

        //call its Spawn, passing in the position and scalemodifier
        item.Spawn(scale, pos);
        
        //call one of two methods on each
        if (dropStyle == DropStyle.Phys) 
        {
            // Only Phys and Script start a movement; any other style leaves the spawned item in
            // place.
            item.DropWithForces();
        }
        else if (dropStyle == DropStyle.Script) 
        {
            item.DropWithScript(); 
        }
    }

    public void CollectDropItem(GameDropItem dropItem)
    {
        // The item is deactivated and put back as available for the next drop.
        dropItem.Inactivate();

        coinsInUse[dropItem.key].Remove(dropItem);
        coinsAvail[dropItem.key].Add(dropItem);
    }

    public void PlayDropParticles(Vector3 pos, GrenadeManager.GrenadeType explosionType, float soundDelay = 0)
    {
        // The grenade type's name is used as the explosion key, e.g. Coins10.
        ExplosionManager.instance.ExplodeOne(pos, explosionType.ToString(), 1, soundDelay);
    }
}
