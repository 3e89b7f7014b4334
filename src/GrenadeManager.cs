/*
 * Runs a pool of throwable objects and picks the weapon the player is holding. Child Grenade
 * components are grouped by weapon type into an available list and an in-use list.
 * PrepNextGrenade, PrepGrenadeForCrateDrop and DropGrenadeAtLocation move a grenade from the first
 * list to the second, and CollectGrenade moves it back and hides it. SwitchWeapon and
 * SwitchToDefault choose the current weapon from inventory counts and values saved in
 * KeychainPrefs. LaunchNuke schedules a nuke through the same prep path. Awake must fill the
 * lookup maps before IconFor or ConsumableToGrenade is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;


public class GrenadeManager : MonoBehaviour {


    //they right, these are grenades
	public enum GrenadeType{
		/// <summary>
		/// Weapon values are saved to prefs as their int value and read back in SwitchToDefault, so
		/// reordering or inserting members changes what a saved value means.
		/// </summary>
		Wrench,
		Molotov,
		Bomb,
		TNT,
		Grenade,
		Nuke,
		Cluster,
		ClusterSplit,
		Coins10,
		Coins5,
		Coins15,
		Mallet,
		RepairKit,
		ElecFence,
		OilBarrel,
		Haybale,
		FlameBale,
		Rock,
		/// <summary>
		/// ConsumableToGrenade returns None when a consumable has no mapped grenade type.
		/// </summary>
		None,
        Bucks,
        Darts, 
        Plunger,
        NinjaStar,
        BossNuke
        
	}
	
	/// <summary>
	/// Set in Awake, and read by the static helpers and by other classes through SwitchWeapon.
	/// </summary>
	public static GrenadeManager instance;

	///dictionary to allow for easy access as to which grenade is collected
	private Dictionary<GrenadeType, List<Grenade>> grenadesAvail = new Dictionary<GrenadeType, List<Grenade>>();
	/// <summary>
	/// Holds grenades taken out of grenadesAvail until CollectGrenade returns them. Init adds a key
	/// to both dictionaries at the same time, so a type present in one is present in the other.
	/// </summary>
	private Dictionary<GrenadeType, List<Grenade>> grenadesInUse = new Dictionary<GrenadeType, List<Grenade>>();

    /// <summary>
    /// Weapon types without an entry here, such as Rock and Cluster, have no inventory count, so
    /// SwitchToDefault never restores them from the saved last weapon.
    /// </summary>
    public Dictionary<GrenadeType, InventoryManager.ComsumableType> grenadeToConsumable = new Dictionary<GrenadeType, InventoryManager.ComsumableType>();



    /// <summary>
    /// Only PrepNextGrenade adds to this list and CollectGrenade removes from it, so EnableSounds
    /// reaches only grenades prepared for a launch.
    /// </summary>
    private List<Grenade> activeGrenades = new List<Grenade>();
    
    
    /// <summary>
    /// Lets the prep methods build the pools on demand if they are called before Start has run
    /// Init.
    /// </summary>
    private bool inited = false;

    //default weapon if no more grenades when starting level
    public GrenadeType currentWeapon = GrenadeType.Rock;

    /// <summary>
    /// Only the types added in Awake have an icon; IconFor throws for any other type.
    /// </summary>
    private Dictionary<GrenadeType, string> grenadeToIcon = new Dictionary<GrenadeType, string>();

    /// <summary>
    /// SwitchWeapon reads this count and sets it back to zero.
    /// </summary>
    public int countThrown = 0;

    [HideInInspector]
    public float timeOfLastNuke = -1;

    public GrenadeType defaultGrenade = GrenadeType.Rock;

    /// <summary>
    /// Holds the int value of the last regular weapon that SwitchWeapon equipped.
    /// </summary>
    private string LAST_WEAPON_KEY = "lastWeapKey";
    /// <summary>
    /// Counts TNT preps. PrepNextGrenade stops raising it at 21, and SwitchToDefault offers TNT
    /// only while it is below 20.
    /// </summary>
    private string TNT_USED_KEY = "tntUsde";

    /// <summary>
    /// Element 0 plays the alarm loop and element 1 plays the drop sound; LaunchNuke skips any
    /// element the array doesn't have.
    /// </summary>
    public AudioSource[] NukeSources;

    private GrenadeType lastEquippedWeapon;
    /// <summary>
    /// SwitchWeapon sets these flags to 1 only when the mallet or fence activation succeeds, and
    /// CheckPowerups reapplies them later.
    /// </summary>
    public string EQUIPPED_MALLET_KEY = "malEqu";
    public string EQUIPPED_FENCE_KEY = "malFen";

    public Grenade lastThrown = null;

    /// <summary>
    /// Fills both lookup maps. Calling Add a second time with the same key would throw, so these
    /// maps are built only here.
    /// </summary>
    void Awake(){
		instance = this;
		
		//add grenade types
		grenadeToIcon.Add(GrenadeType.Molotov, "WeaponSlot_Molotov");
		grenadeToIcon.Add(GrenadeType.Bomb, "WeaponSlot_Bomb");
		grenadeToIcon.Add(GrenadeType.Grenade, "WeaponSlot_Grenade");
		grenadeToIcon.Add(GrenadeType.Haybale, "WeaponSlot_Haybale");
		grenadeToIcon.Add(GrenadeType.Nuke, "WeaponSlot_Nuke");
        grenadeToIcon.Add(GrenadeType.TNT, "WeaponSlot_TNT");
        grenadeToIcon.Add(GrenadeType.Wrench, "WeaponSlot_Wrench");
        grenadeToIcon.Add(GrenadeType.Rock, "WeaponSlot_Rock");
        grenadeToIcon.Add(GrenadeType.FlameBale, "WeaponSlot_Flames");
        grenadeToIcon.Add(GrenadeType.ElecFence, "WeaponSlot_ElectFence");
        grenadeToIcon.Add(GrenadeType.Mallet, "ThorsHammer");
        grenadeToIcon.Add(GrenadeType.RepairKit, "RepairIcon");

        // Cluster reuses the Bomb icon.
        grenadeToIcon.Add(GrenadeType.Cluster, "WeaponSlot_Bomb");
        grenadeToIcon.Add(GrenadeType.Bucks, "Gem");

        grenadeToIcon.Add(GrenadeType.Plunger, "WeaponSlot_Plunger");
        grenadeToIcon.Add(GrenadeType.NinjaStar, "WeaponSlot_NinjaStar");
        grenadeToIcon.Add(GrenadeType.Darts, "WeaponSlot_Dart");

        grenadeToIcon.Add(GrenadeType.BossNuke, "new_nuke");

        grenadeToConsumable.Add(GrenadeType.Molotov, InventoryManager.ComsumableType.Molotovs);
        grenadeToConsumable.Add(GrenadeType.Bomb, InventoryManager.ComsumableType.Bombs);
        grenadeToConsumable.Add(GrenadeType.TNT, InventoryManager.ComsumableType.TNTs);
        grenadeToConsumable.Add(GrenadeType.Grenade, InventoryManager.ComsumableType.Grenades);
        grenadeToConsumable.Add(GrenadeType.Nuke, InventoryManager.ComsumableType.Nukes);
        grenadeToConsumable.Add(GrenadeType.RepairKit, InventoryManager.ComsumableType.RepairKits);
        grenadeToConsumable.Add(GrenadeType.ElecFence, InventoryManager.ComsumableType.ElecFence);
        grenadeToConsumable.Add(GrenadeType.Mallet, InventoryManager.ComsumableType.Mallets);
        grenadeToConsumable.Add(GrenadeType.FlameBale, InventoryManager.ComsumableType.FlameBale);
        grenadeToConsumable.Add(GrenadeType.Wrench, InventoryManager.ComsumableType.Wrenches);
        grenadeToConsumable.Add(GrenadeType.Haybale, InventoryManager.ComsumableType.Haybale);
        grenadeToConsumable.Add(GrenadeType.Bucks, InventoryManager.ComsumableType.Bucks);
        grenadeToConsumable.Add(GrenadeType.Plunger, InventoryManager.ComsumableType.Plunger);
        grenadeToConsumable.Add(GrenadeType.NinjaStar, InventoryManager.ComsumableType.NinjaStar);
        grenadeToConsumable.Add(GrenadeType.Darts, InventoryManager.ComsumableType.Darts);
        grenadeToConsumable.Add(GrenadeType.BossNuke, InventoryManager.ComsumableType.BossNuke);
    }

	public static string IconFor(GrenadeType type){
		// Throws KeyNotFoundException for types that Awake gave no icon, such as Coins10 or
		// OilBarrel.
		return instance.grenadeToIcon[type];
	}

    /// <summary>
    /// Searches the map linearly and returns the first grenade type mapped to the consumable. For
    /// example, Nukes gives Nuke, and an unmapped consumable gives None.
    /// </summary>
    public static GrenadeType ConsumableToGrenade(InventoryManager.ComsumableType type)
    {
        foreach (GrenadeType gType in instance.grenadeToConsumable.Keys)
        {
            if (instance.grenadeToConsumable[gType] == type)
                return gType;
        }
        return GrenadeType.None;
    }

    void Start()
    {
        // Init must come first so that the pools exist before the default weapon is equipped and
        // the launcher is told about it.
        Init();
        SwitchToDefault(true);
    }

    /// <summary>
    /// Groups every Grenade below this object by its weaponType and hides it. Without
    /// includeInactive, GetComponentsInChildren skips children that are already inactive, so those
    /// never join the pools.
    /// </summary>
    void Init(){
        inited = true;

        //get grenades in the manager
        foreach (Grenade grenade in this.GetComponentsInChildren<Grenade>())
        {
            //create dictionary sub-lists it the type is not already in list
            if (!grenadesAvail.ContainsKey(grenade.weaponType))
            {
                grenadesAvail.Add(grenade.weaponType, new List<Grenade>());
                grenadesInUse.Add(grenade.weaponType, new List<Grenade>());

            }
            
            //add grenade to type list
            grenadesAvail[grenade.weaponType].Add(grenade);
            grenade.SetActive(false);
        }
    }


    /// <summary>
    /// Restores the fence and mallet powerups from the flags that SwitchWeapon saved, then
    /// refreshes the powerup display.
    /// </summary>
    public void CheckPowerups()
    {
        
        if(KeychainPrefs.GetInt(EQUIPPED_FENCE_KEY, 0) == 1)
        {
            ElectricFence.instance.Activate();
        }

        if (KeychainPrefs.GetInt(EQUIPPED_MALLET_KEY, 0) == 1)
        {
            MalletManagerFix.instance.UseSpecialMallet();
        }

        PowerupActive.Refresh();
    }


    //needed for wrench/first load
    public void SwitchToDefault(bool onStart = false)
    {
        // On start, the saved last weapon is used if it maps to a consumable with stock above
        // zero. If nothing was saved, TNT is tried first.
        if (onStart)
        {
            int lastRaw = KeychainPrefs.GetInt(LAST_WEAPON_KEY, (int)GrenadeManager.GrenadeType.TNT);

            GrenadeType lastWep = EnumUtil.GetEnumFor<GrenadeType>(lastRaw);



            if (grenadeToConsumable.ContainsKey(lastWep) && InventoryManager.GetConsumableCount(grenadeToConsumable[lastWep]) > 0)
            {
                SwitchWeapon(lastWep);
                return;
            }
        }

        // Otherwise the choice is TNT while the TNT counter is under 20 and TNT stock is positive,
        // and Rock in every other case. For example, a counter of 20 gives Rock even when TNTs
        // remain.
        if (KeychainPrefs.GetInt(TNT_USED_KEY, 0) < 20 && InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.TNTs) > 0)
        {
            currentWeapon = GrenadeType.TNT;
        }
        else
        {
            currentWeapon = GrenadeType.Rock;
        }
        
        SwitchWeapon(currentWeapon);
    }

    //switch to current weapon
    public void SwitchWeapon(GrenadeType weapon){

        
        // Logs the kills-per-throw ratio of the weapon being left when more than 5 throws were
        // made, then zeroes both counters either way. For example, 6 kills over 8 throws logs 0.75
        // under the old currentWeapon.
        if(countThrown > 5){
            double ratio = System.Convert.ToDouble(EnemyManager.instance.bearsKilled) / System.Convert.ToDouble(instance.countThrown);
            StatsTracking.logEvent("KillsOverThrows", currentWeapon.ToString(), StatsTracking.ToRange(ratio, StatsTracking.ratioBuckets));
            instance.countThrown = 0;
            EnemyManager.instance.bearsKilled = 0;
        } else {
            instance.countThrown = 0;
            EnemyManager.instance.bearsKilled = 0;
        }


        // The mallet, fence and nuke/repair branches trigger their effect without changing
        // currentWeapon or the saved last weapon. Only the final branch equips a throwable.
        if (weapon == GrenadeType.Mallet)
        {
            if (MalletManagerFix.instance.UseSpecialMallet())
                KeychainPrefs.SetInt(EQUIPPED_MALLET_KEY, 1);

        }
        else if (weapon == GrenadeType.ElecFence)
        {
            if (ElectricFence.instance.Activate())
                KeychainPrefs.SetInt(EQUIPPED_FENCE_KEY, 1);

            ItemUsedMission.ItemUsed args = new ItemUsedMission.ItemUsed();
            args.Amount = 1;
            args.Type = GrenadeManager.GrenadeType.ElecFence;
            // DontRequireReceiver lets the broadcast go ahead without an error when no mission
            // handles OnItemUsed.
            MissionManager.Singleton.BroadcastMessage("OnItemUsed", args, SendMessageOptions.DontRequireReceiver);
        }
        else if(weapon == GrenadeType.Nuke || weapon == GrenadeType.RepairKit || weapon == GrenadeType.BossNuke) 
        {
            if(Hud.instance != null)
                Hud.instance.RightToolBoxTapped(weapon);
        }else
        {
            if (Hud.instance != null)
                Hud.instance.UpdateCurrentWeapon(weapon); 

            // Saving the weapon here is what lets SwitchToDefault(true) restore it on the next
            // start.
            KeychainPrefs.SetInt(LAST_WEAPON_KEY, (int)weapon);
            currentWeapon = weapon;
            
            // Called after currentWeapon is updated, so anything it reads from this manager
            // already reflects the new weapon.
            LaunchBombs.instance.SwitchWeapon();

           
        }
	}

    public Grenade PrepNextGrenade()
    {
        // Preps the weapon that is currently equipped.
        return PrepNextGrenade(currentWeapon);
    }

    //prepare a grenade of current weapon in truck for next launch
    public Grenade PrepNextGrenade(GrenadeType type){

		//get grenade to sub-lists
		if(!inited) Init();

        // The TNT counter rises before the availability check, so a TNT request counts even when
        // the pool is empty and null is returned.
        if (type == GrenadeType.TNT && KeychainPrefs.GetInt(TNT_USED_KEY, 0) < 21)
            KeychainPrefs.SetInt(TNT_USED_KEY, KeychainPrefs.GetInt(TNT_USED_KEY, 0) + 1);

        ///check for available grenade
        if (!grenadesAvail.ContainsKey(type)){
            return null;
        }
        // Every grenade of this type is in use; callers get null and have to handle it.
        if(grenadesAvail[type].Count == 0){
            return null;
        }

        //get grenade
        Grenade grenade = grenadesAvail[type][0];

        if (type == GrenadeType.Plunger)
        {
            // Plungers are picked at random. Random.Range with int arguments excludes the maximum,
            // so the index stays between 0 and Count-1.
            grenade = grenadesAvail[type][UnityEngine.Random.Range(0, grenadesAvail[type].Count)];
        }


        
		//remove and add it to inUse list, CRY
		grenadesInUse[type].Add(grenade);
		// Removing the object by reference works for the random plunger pick as well as for index
		// 0.
		grenadesAvail[type].Remove(grenade);

        grenade.UpdateMesh();

        // The type name becomes the grenade's explosion key, for example "TNT".
        grenade.explosionKey = type.ToString();
        
        //set launch position
        grenade.transform.parent = Truck.instance.grenadeSpawnPoint;
		
		// Zeroing the local position puts the grenade exactly on the truck's spawn point, and it
		// then moves with the truck.
		grenade.transform.localPosition = new Vector3(0,0,0);
        grenade.transform.localScale = Vector3.one;
        grenade.transform.localEulerAngles = grenade.initialAngle;



        //show it
        grenade.SetActive(true);

        //put kinematic to reset grenade force
        grenade.rigidbody.isKinematic = false;
        // Velocities are zeroed while the body is non-kinematic, because velocity set on a
        // kinematic rigidbody has no effect. This clears any motion left from its last flight.
        grenade.rigidbody.angularVelocity = Vector3.zero;
        grenade.rigidbody.velocity = Vector3.zero;

		//turn back on
        grenade.rigidbody.isKinematic = true;
        // Going kinematic again with the collider off holds the grenade at the spawn point until a
        // caller enables physics, as DropNuke does.
        grenade.collider.enabled = false;

        grenade.StartFuse();
        
        grenade.ArmBomb();

        // Registers the grenade so EnableSounds can reach it until it is collected.
        activeGrenades.Add(grenade);
        
        return grenade;
	}

    //drop an available grenade straight at a world location
    public void DropGrenadeAtLocation(GrenadeType type, Vector3 loc, int idx)
    {
        // Takes the grenade from the available list and moves it to in-use; idx must
        // be within that list.
        Grenade grenade = grenadesAvail[type][idx];
        // Unlike the prep methods, this parents the grenade to nothing and turns on its collider
        // and physics at once, so it falls from loc straight away. It is not added to
        // activeGrenades.
        grenadesInUse[type].Add(grenade);
        grenadesAvail[type].Remove(grenade);
        grenade.transform.parent = null;
        grenade.transform.position = loc;
        grenade.ArmBomb();
        grenade.collider.enabled = true;
        grenade.rigidbody.isKinematic = false;
        grenade.SetActive(true);
    }

    //prepare a grenade of the given type for a crate drop
    public Grenade PrepGrenadeForCrateDrop(GrenadeType type, Vector3 worldSpawnPos)
    {

        //get grenade to sub-lists
        if (!inited) Init();

        ///check for available grenade
        if (!grenadesAvail.ContainsKey(type))
        {
            Debug.Log("No grenade of type " + type.ToString() + " exist");
            return null;
        }
        if (grenadesAvail[type].Count == 0)
        {
            Debug.Log("No grenade of type " + type.ToString() + " available");
            return null;
        }

        //get grenade
        Grenade grenade = grenadesAvail[type][0];



        //remove and add it to inUse list, CRY
        grenadesInUse[type].Add(grenade);
        grenadesAvail[type].Remove(grenade);

        grenade.explosionKey = type.ToString();

        //set launch position
        grenade.transform.parent = Truck.instance.grenadeSpawnPoint;

        // The world position is set after parenting, so the grenade starts at worldSpawnPos but
        // then moves with the spawn point.
        grenade.transform.position = worldSpawnPos;
        // Zero scale keeps the grenade invisible until another caller changes its scale.
        grenade.transform.localScale = Vector3.zero;
        Vector3 angleToSpin = grenade.initialAngle;
        // All three components are overwritten, so initialAngle does not affect the final tilt of
        // (8, 30, -10).
        angleToSpin.z = -10;
        angleToSpin.y = 30;
        angleToSpin.x = 8;

        grenade.transform.localEulerAngles = angleToSpin;



        //show it
        grenade.SetActive(true);

        //put kinematic to reset grenade force
        grenade.rigidbody.isKinematic = false;
        grenade.rigidbody.angularVelocity = Vector3.zero;
        grenade.rigidbody.velocity = Vector3.zero;

        //turn back on
        grenade.rigidbody.isKinematic = true;
        grenade.collider.enabled = false;

        // The mesh is refreshed after activation here, where PrepNextGrenade does it before. No
        // fuse or arming happens on this path.
        grenade.UpdateMesh();




        return grenade;
    }

    public void CollectGrenade(Grenade grenade){


        // The alreadyCollected flag makes repeat calls for the same grenade do nothing.
        if(grenade == null || grenade.alreadyCollected){
            return;
        }
        if (activeGrenades.Contains(grenade))
            activeGrenades.Remove(grenade);

        // The launcher is told before the grenade is disabled and moved out of the truck's
        // hierarchy.
        LaunchBombs.instance.EnsureGrenadeIsReloaded(grenade);

        //disable collider and rigidbody forces
        grenade.collider.enabled = false;
        grenade.rigidbody.isKinematic = true;
        grenade.alreadyCollected = true;
        
        grenade.StopFuse();
        if(grenade.Trail)
            grenade.Trail.Deactivate();

        CollabDiffusion.instance.RemovePursuingAgent(grenade.gameObject);
       
        //hide it
        grenade.SetActive(false);
        // Parenting the grenade back under the manager returns it to where Init found it.
        grenade.transform.parent = this.transform;

        //remove from use list and put back  in available list
        if(grenadesInUse[grenade.weaponType].Contains(grenade)){
            // The Contains checks keep a grenade from being listed twice in a pool if its state
            // was already partly moved.
            grenadesInUse[grenade.weaponType].Remove(grenade);
        }
        if(!grenadesAvail[grenade.weaponType].Contains(grenade)){
            grenadesAvail[grenade.weaponType].Add(grenade);
        }
    }

    public void EnableSounds(bool enabl)
    {
        // Only grenades prepared for a launch are affected.
        foreach (Grenade grenade in activeGrenades)
        {
            grenade.EnableSounds(enabl);
        }
    }

    

    //collect all grenades (like at end level)
    public void Reset(){

        // Each list is copied before iterating, because CollectGrenade removes items from it and
        // changing a list inside its own foreach throws InvalidOperationException. Only the lists
        // change, never the dictionary keys, so the outer loop can stay as it is.
        foreach (KeyValuePair<GrenadeType, List<Grenade>> grenadeType in grenadesInUse)
        {
            List<Grenade> lst = new List<Grenade>();
            lst.AddRange(grenadesInUse[grenadeType.Key]);
            foreach (Grenade grenade in lst)
            {
                CollectGrenade(grenade);
            }
        }
		
	}

    public void LaunchNuke(GrenadeType nukeType){
        // Recorded before the drop delay, so timeOfLastNuke marks the launch request, not the
        // impact.
        timeOfLastNuke = Time.time;
        if (NukeSources != null)
        {
            if (NukeSources.Length > 0)
                SoundManager.instance.PlaySoundFromResources("Sounds/Game/SndGame_nuke_alarm_loop", NukeSources[0], false, 1f, false);
            if (NukeSources.Length > 1)
                SoundManager.instance.PlaySoundFromResources("Sounds/Game/SndGame_nuke_drop", NukeSources[1], false, 1f, true);
        }

        // The nuke itself appears only after the coroutine's delay.
        StartCoroutine(DropNuke(nukeType));
    }

    IEnumerator DropNuke(GrenadeType nukeType)
    {
        // WaitForSeconds uses scaled time, so the real delay also depends on Time.timeScale.
        yield return new WaitForSeconds(GameController.timeScale);
        Grenade nuke = PrepNextGrenade(nukeType);
        if(CoinGoblin.bossInstance.isActive)
        {
            // Positions are local to the truck's spawn point. The drop starts 10 units less far
            // along -x while the boss is active.
            nuke.transform.localPosition = new Vector3(-7, 14, 0);
        }
        else
        {
            nuke.transform.localPosition = new Vector3(-17, 14, 0);
        }
        
        // Turning physics back on lets the prepped nuke fall from its raised spot instead of
        // staying at the spawn point.
        nuke.rigidbody.isKinematic = false;
        nuke.collider.enabled = true;
        
        nuke.transform.localEulerAngles = Vector3.zero;


    }

    public Grenade.ExplosionInfo GetExplosionInfoForType(GrenadeType grenadeType)
    {
        // The values come from the first grenade still available. If the type exists but every
        // grenade is in use, the result is null.
        if (grenadesAvail.ContainsKey(grenadeType) && grenadesAvail[grenadeType].Count>0)
        {
            Grenade grenade = grenadesAvail[grenadeType][0];
            return new Grenade.ExplosionInfo() { power = grenade.defaultPowerFactor, radius = grenade.radiusFactor, 
                radiusPercentCharLive = grenade.radiusPercentCharLive, radiusPercentExplode = grenade.radiusPercentExplode, 
                radiusPercentSwerveDie = grenade.radiusPercentSwerveDie };
        }

        return null;
    }


}
