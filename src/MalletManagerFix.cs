/*
 * Manages a pool of mallet visuals and applies mallet damage to enemies that have reached the
 * truck. Awake spawns four small and four big mallets as children, and LoadMalletsForType fills
 * the available list with those of the chosen type. SwingMalletOnBear checks that an enemy can be
 * hit and locks it in enemiesBeingHit. It then starts ApplyEnemyDamage, or ThorZap when the
 * special mallet is active and stocked, and takes a mallet from the pool. The mallet returns
 * itself when its animation ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MalletManagerFix : MonoBehaviour
{
    public static MalletManagerFix instance;

    /// <summary>
    /// Added to the enemy's coinSpawn position to place the mallet above it.
    /// </summary>
    private Vector3 topOfEnemyOffset = new Vector3(1.6f, -0.5f, 0.42f);
    
    private float swingDownTime;
    private	float swingUpTime = 0.2f;
    
    int numOfMalletsToSpawn = 4;

    List<Mallet> malletsUsed = new List<Mallet>();
    List<Mallet> malletsAvail = new List<Mallet>();
    
    /// <summary>
    /// Enemies with a hit in progress; SwingMalletOnBear refuses them until ApplyEnemyDamage or
    /// ThorZap removes them.
    /// </summary>
    List<Enemy> enemiesBeingHit = new List<Enemy>();

	public Mallet smallMalletPrefab;
	
	public Mallet bigMalletPrefab;
	
	Hashtable propRotate;
	public iTween.EaseType rotateEaseType = iTween.EaseType.easeInOutCubic;
    
    //xs this only applies to these mallettes (and not thor)
    public float CritChance = 1f/15f;
	
	public Mallet.MalletType currMalletType;
	
	private bool usingSpecial;
	

    private void Awake()
    {
        instance = this;

		propRotate = iTween.Hash("easetype", rotateEaseType);
        propRotate["islocal"] = true;
		
		
		// Makes all the mallets and places them in the hierarchy
        for (int i = 0; i < numOfMalletsToSpawn; i++)
        {
            Mallet newMal = Instantiate(smallMalletPrefab, Vector3.zero, Quaternion.identity) as Mallet;
            Mallet newBigMal = Instantiate(bigMalletPrefab, Vector3.zero, Quaternion.identity) as Mallet;

            newMal.transform.parent = transform;
            newBigMal.transform.parent = transform;
        } // int i
        
        
        // Swing-down time is 0.25 s for the default mallet and 0.45 s for the big one; it also
        // sets the damage delay.
        swingDownTime = (Mallet.MalletType.Default == currMalletType) ? 0.25f : 0.45f;
    }
	
	private void Start() {
		UseDefaultMallet();
	}
	
	private void LoadMalletsForType(Mallet.MalletType type) {
		
		currMalletType = type;
		
		// Mallets mid-swing are dropped here; when they finish, PutBackInPool re-adds them only if
		// their type matches the new one.
		malletsAvail.Clear();
		malletsUsed.Clear();
		
		foreach(Mallet mal in GetComponentsInChildren<Mallet>()) {
			if(mal.myType == type)  {
				malletsAvail.Add(mal);
			}
		}
		
		swingDownTime = (Mallet.MalletType.Default == currMalletType) ? 0.25f : 0.45f;
		
		PowerupActive.Refresh();
	}
	
	
	/// <summary>
	/// Returns false and keeps the current mallet when no special mallets are in stock.
	/// </summary>
	public bool UseSpecialMallet() {
		if(InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Mallets) <= 0) {
			return false;
		}
		
		usingSpecial = true;
		LoadMalletsForType(Mallet.MalletType.Big);
		return true;
	}
	
	public void UseDefaultMallet() {
		usingSpecial = false;
		LoadMalletsForType(Mallet.MalletType.Default);
	}
	
	public static void Reset() {
		if(instance != null) {
			instance.UseDefaultMallet();
			instance.enemiesBeingHit.Clear();
		}
	}


    public void SwingMallet(bool left)
    {
        // No swings while the game is paused with timeScale 0.
        if (Time.timeScale == 0)
        {
            return;
        }

		if (left && EnemyManager.instance.leftBear != null)
        {
			SwingMalletOnBear(EnemyManager.instance.leftBear);
        }
        else if (!left && EnemyManager.instance.rightBear != null)
        {
			SwingMalletOnBear(EnemyManager.instance.rightBear);
        }
        else if (EnemyManager.instance.centerBear != null)
        {
			SwingMalletOnBear(EnemyManager.instance.centerBear);
        }
        else if ((left && EnemyManager.instance.leftBear == null) || 
        	     (!left && EnemyManager.instance.rightBear == null)) {
        	// dont process, but dont make noise
        }
    }

    public bool SwingMallet(GameObject enemyObj)
    {
 	   EnemyCollider enemyCollider = enemyObj.GetComponent<EnemyCollider>();
        if (enemyCollider != null && enemyCollider.enemyObject.reachedTruck && !enemyCollider.enemyObject.isDying)
        {
            SwingMalletOnBear(enemyCollider.enemyObject);
        }
        else if (enemyCollider == null)
        {
            return false;
        }
        return false;
    }

	
    public bool SwingMalletOnBear(Enemy enemyObject)
    {
        // A bear that has already taken enough hits counts as handled, without a new swing.
        if(enemyObject.hitsSoFar >= GameParameters.hitsToKillBear) { return true; }
		
		if (enemyObject.reachedTruck && !enemyObject.isDying && !enemyObject.isZapped)
        {
			// An enemy already being hit returns true without starting a second swing.
			if(enemiesBeingHit.Contains(enemyObject)){ return true; }
				
			enemiesBeingHit.Add(enemyObject);
            
            // The special mallet zaps instead of dealing damage and spends one item. If the
            // special mallet runs out, the manager reverts to the default mallet and deals normal
            // damage.
            if(usingSpecial && InventoryManager.instance.GetItemCount(InventoryManager.ComsumableType.Mallets) > 0) {
            	if(!enemyObject.isDying){
					StartCoroutine(ThorZap(enemyObject));
					InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Mallets, -1, InventoryManager.TransactionType.Spent);
	            }
            }
            else {
            	// go back to default since we ran out of hammers if we were using them
            	if(usingSpecial){
            		UseDefaultMallet();
				}
            	
            	StartCoroutine(ApplyEnemyDamage(enemyObject));
            }
            
			if (malletsAvail.Count > 0)
            {
                var mal = malletsAvail[0];
                
                mal.TurnOn();
                
                malletsAvail.Remove(mal);
                malletsUsed.Add(mal);
                
                mal.SwingMallet(enemyObject.coinSpawn.position + topOfEnemyOffset, swingDownTime, swingUpTime);
            }
            else
            {
                // With the pool empty, damage still applies but no mallet is shown.
                Debug.LogWarning("No mallet object available, just applying dmg");
            }

            return true;
        }

        return false;
    }

    IEnumerator ApplyEnemyDamage(Enemy enemy, bool instaKill = false)
    {
    	// crit power-up
        float rand = UnityEngine.Random.Range(0f, 1f);
        // With CritChance 1/15, a roll of 0.05 is a crit and kills the enemy outright.
        if (rand <= CritChance)
        {
            instaKill = true;
            Hud.instance.ShowCriticalPopup(enemy.transform.position + Vector3.up * 2);
        }

        // A normal hit unlocks the enemy at once so the next swing can queue; a crit keeps it
        // locked until the kill lands.
        if(!instaKill){	enemiesBeingHit.Remove(enemy); }
        
        enemy.hitsSoFar++;
        
        yield return new WaitForSeconds(swingDownTime);
        
        enemy.PlayTruckHitAnimation();

        yield return new WaitForSeconds(0.3f);
        

        int damagePerSwing = 1;
        
        
        // enemy has received a nice "thwac" and is dying, so no longer elligble to be hit again with current mallet hit, so remove him from collider check
        if(instaKill || enemy.hitsSoFar >= GameParameters.hitsToKillBear) {
        	damagePerSwing = 100;	// way more than we need =]
        }
        
        // A crit awards Enemy.instance.maxCoins; a normal hit awards 1 coin.
        enemy.ApplySimpleDamage(GrenadeManager.GrenadeType.Mallet, damagePerSwing, true, instaKill ? Enemy.instance.maxCoins : 1, false);
        
        EnemyManager.instance.hasMalletedBear = true;
        
        if (instaKill) { enemiesBeingHit.Remove(enemy); }
    }
    
    public void PutBackInPool(Mallet mallet)
    {
        // Adds only if the mallet is not already listed and still matches the current type, so
        // mallets of the previous type stay out of the pool.
        if (!malletsAvail.Contains(mallet) && this.currMalletType == mallet.myType) malletsAvail.Add(mallet);
        if (malletsUsed.Contains(mallet)) malletsUsed.Remove(mallet);

    }

    /// <summary>
    /// Marks the enemy, waits half the swing-down time, zaps it through the electric fence, reports
    /// the kill to missions and releases the lock.
    /// </summary>
    private IEnumerator ThorZap(Enemy enemy)
    {
    	enemy.thorZapped = true;
        yield return new WaitForSeconds(swingDownTime / 2);
		ElectricFence.instance.ThorZapBear(enemy);
		MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", GrenadeManager.GrenadeType.Mallet, SendMessageOptions.DontRequireReceiver);
		EnemyManager.instance.hasMalletedBear = true;
        enemiesBeingHit.Remove(enemy);
    }
}
