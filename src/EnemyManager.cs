using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the bear waves: keeps pools of bears (and crate bears), spawns them in groups around the
/// truck, hands out the seats on the truck's tailgate, speeds up wave by wave, sends in the
/// armoured truck or the boss between waves, and queues the weapon dialogs shown at game over.
/// </summary>
public class EnemyManager : MonoBehaviour {

	/// <summary>
	/// Where a bear comes from: startSide 0 is behind the truck on the road, 1 from the left
	/// (negative z), 2 from the right (positive z). targetZ is the lane it first heads for.
	/// </summary>
	public class SpawnLocInfo {
		public int startSide;
		public float targetZ;
	}

	public static EnemyManager instance;

	public Enemy[] bearPrefabs;
	public Enemy crateBearPrefab;
	public int numBearsInPool = 12;
	public int numCrateBearsInPool = 2;

	public Texture defaultTeddyTex;
	[HideInInspector]
	public BearOutfits.OutfitDetails currentBearOutfit;

	/// <summary>
	/// Ground height of a bear on the road.
	/// </summary>
	public float spawnEnemyY = 0f;
	public float roadSpawnBehindTruck = 30f;
	public float roadSpawnHalfWidth = 3f;
	public float sideSpawnZ = 20f;
	public float sideSpawnMinBehind = 5f;
	public float sideSpawnMaxBehind = 15f;
	/// <summary>
	/// Seats on the truck, as z: left (negative z), right, centre. leftBear, rightBear and
	/// centerBear are the bears sitting in them.
	/// </summary>
	public float[] truckSlotZ = new float[] {-1.0f, 1.0f, 0f};
	public float minTimeBetweenGroups = 1.5f;
	public float maxTimeBetweenGroups = 3f;
	public float timeBetweenWaves = 2f;
	public float tauntBlockTime = 3f;
	/// <summary>
	/// How many bears wear a newly unlocked outfit straight away (shouldForceNewOutfit).
	/// </summary>
	public int bearsInNewOutfit = 3;

	[HideInInspector]
	public bool pauseBearMovement = false;
	private bool spawningPaused = true;
	/// <summary>
	/// Nothing spawns until play starts. Letting spawning resume also lets the bears move again.
	/// </summary>
	public bool pauseBearSpawning {
		get { return spawningPaused; }
		set {
			spawningPaused = value;
			if (!value) {
				pauseBearMovement = false;
			}
		}
	}

	/// <summary>
	/// Until the player has hit a bear with the mallet, bears on the truck only show a tap hint.
	/// </summary>
	[HideInInspector]
	public bool hasMalletedBear = false;

	[HideInInspector]
	public int bearsKilled = 0;
	[HideInInspector]
	public bool errorDetected = false;
	[HideInInspector]
	public float currMaxSpeed;

	private int currWaveCount = 1;
	/// <summary>
	/// The current wave, counted from 1.
	/// </summary>
	public int CurrWaveCount {
		get { return currWaveCount; }
		set { currWaveCount = Mathf.Max(1, value); }
	}

	[HideInInspector]
	public List<GrenadeManager.GrenadeType> pendingWeaponUnlockDialogs = new List<GrenadeManager.GrenadeType>();
	[HideInInspector]
	public List<GrenadeManager.GrenadeType> pendingWeaponLeveledDialogs = new List<GrenadeManager.GrenadeType>();

	private List<Enemy> bearsAvail = new List<Enemy>();
	private List<Enemy> crateBearsAvail = new List<Enemy>();
	private List<Enemy> activeEnemies = new List<Enemy>();
	private Enemy[] truckSlotHolders;

	private int bearsInWave;
	private int bearsSpawnedThisWave;
	private bool crateBearThisWave;
	private bool crateBearSpawned;
	private int wavesWithoutGoblin = 0;
	private float tauntsBlockedUntil = 0f;
	private BearOutfits.OutfitDetails newOutfit;
	private int newOutfitBearsLeft = 0;

	public Enemy leftBear {
		get { return BearOnTruck(0); }
	}

	public Enemy rightBear {
		get { return BearOnTruck(1); }
	}

	public Enemy centerBear {
		get { return BearOnTruck(2); }
	}

	void Awake () {
		instance = this;

		if (BearOutfits.outfitDict == null) {
			BearOutfits.SetupOutfits();
		}
		currentBearOutfit = BearOutfits.GetSpecificOutfit(BearOutfits.OutfitName.Default);
		truckSlotHolders = new Enemy[truckSlotZ.Length];

		FillPools();

		CurrWaveCount = 1;
		InitializeWaveDetails(GameParameters.maxSpeed);
	}

	void Start () {
		StartCoroutine(SpawnRoutine());
	}

	#region Pools

	/// <summary>
	/// Bears placed under this object join the pools, then the prefabs are copied up to the pool
	/// size (smaller on low-end devices).
	/// </summary>
	private void FillPools () {
		foreach (Enemy e in GetComponentsInChildren<Enemy>()) {
			AddToPool(e);
		}

		int poolSize = numBearsInPool;
		if (UtilScript.isShittyDevice()) {
			poolSize = Mathf.Min(poolSize, (int)GameParameters.numBearPrefabsShitty);
		}
		if (bearPrefabs != null && bearPrefabs.Length > 0) {
			for (int i = bearsAvail.Count; i < poolSize; i++) {
				AddToPool(Instantiate(bearPrefabs[i % bearPrefabs.Length], Vector3.zero, Quaternion.identity) as Enemy);
			}
		}
		if (crateBearPrefab != null) {
			for (int i = crateBearsAvail.Count; i < numCrateBearsInPool; i++) {
				AddToPool(Instantiate(crateBearPrefab, Vector3.zero, Quaternion.identity) as Enemy);
			}
		}
	}

	private void AddToPool (Enemy e) {
		e.transform.parent = transform;
		e.transform.localPosition = Vector3.zero;
		List<Enemy> pool = e.isCrateBear ? crateBearsAvail : bearsAvail;
		if (!pool.Contains(e)) {
			pool.Add(e);
		}
	}

	/// <summary>
	/// Takes a bear out of play: hidden, parts reassembled, seat freed, back in its pool.
	/// </summary>
	public void PutBackInPool (Enemy e) {
		if (e == null) return;
		ReleaseTruckZ(e);
		activeEnemies.Remove(e);

		e.StopAllCoroutines();
		if (e.myEnemyCharacter != null) e.myEnemyCharacter.StopAllCoroutines();
		if (e.myEnemyVehicle != null) e.myEnemyVehicle.StopAllCoroutines();
		e.running = false;
		// Parked at the pool so the fall-out check of the last position does not fire again.
		e.finishedSpawning = false;
		e.ResetParts();
		e.DeActivate();
		AddToPool(e);
	}

	/// <summary>
	/// Clears the road of bears and starts again from the first wave (game over, restart, world
	/// change). Spawning waits for the next play.
	/// </summary>
	public void ResetEnemies () {
		foreach (Enemy e in activeEnemies.ToArray()) {
			e.KillImmediately();
		}
		activeEnemies.Clear();
		for (int i = 0; i < truckSlotHolders.Length; i++) {
			truckSlotHolders[i] = null;
		}
		pauseBearSpawning = true;
		errorDetected = false;
		tauntsBlockedUntil = 0f;
		wavesWithoutGoblin = 0;
		CurrWaveCount = 1;
		InitializeWaveDetails(GameParameters.maxSpeed);
	}

	#endregion

	#region Waves

	/// <summary>
	/// Sets up the current wave; maxSpeed is the top closing speed of its bears (a saved run passes
	/// its saved speed).
	/// </summary>
	public void InitializeWaveDetails (float maxSpeed) {
		currMaxSpeed = maxSpeed > 0f ? maxSpeed : SpeedForWave(CurrWaveCount);
		SetupWave();
	}

	private void SetupWave () {
		bearsInWave = BearsForWave(CurrWaveCount);
		bearsSpawnedThisWave = 0;
		crateBearThisWave = UnityEngine.Random.value < FromList(GameParameters.crateSpawnProbabilitiesPerWave.Value, CurrWaveCount, 0f);
		crateBearSpawned = false;
	}

	private float SpeedForWave (int wave) {
		int early = Mathf.Min(wave - 1, (int)GameParameters.wavesToReduceSpeedInc);
		int late = Mathf.Max(0, wave - 1 - (int)GameParameters.wavesToReduceSpeedInc);
		return (float)GameParameters.maxSpeed + early * (float)GameParameters.perWaveSpeedInc + late * (float)GameParameters.perWaveSpeedIncLateLevels;
	}

	/// <summary>
	/// Scripted counts for the first waves, then one more bear every wavesBeforeIncrease waves.
	/// </summary>
	private int BearsForWave (int wave) {
		List<int> script = GameParameters.numBearsPerWaveScript.Value;
		if (script != null && wave - 1 < script.Count) {
			return script[wave - 1];
		}
		int scripted = script != null ? script.Count : 0;
		int count = (int)GameParameters.startBearsPerWave + (wave - scripted) / Mathf.Max(1, (int)GameParameters.wavesBeforeIncrease);
		return Mathf.Min(count, (int)GameParameters.maxBearsPerWave);
	}

	private static T FromList<T> (List<T> list, int wave, T fallback) {
		if (list == null || list.Count == 0) {
			return fallback;
		}
		return list[Mathf.Clamp(wave - 1, 0, list.Count - 1)];
	}

	private int RandomGroupSize () {
		List<int> sizes = GameParameters.bearSpawnGroupSizes.Value;
		if (sizes == null || sizes.Count == 0) {
			return 1;
		}
		return Mathf.Max(1, sizes[UnityEngine.Random.Range(0, sizes.Count)]);
	}

	private void WaveComplete () {
		SpawnGoblinIfDue();
		CurrWaveCount++;
		currMaxSpeed += CurrWaveCount <= (int)GameParameters.wavesToReduceSpeedInc ? (float)GameParameters.perWaveSpeedInc : (float)GameParameters.perWaveSpeedIncLateLevels;
		SetupWave();
	}

	/// <summary>
	/// Between waves: the boss when it is due, otherwise, every second wave, a growing chance of the
	/// armoured truck. Never while one of them is still about.
	/// </summary>
	private void SpawnGoblinIfDue () {
		CoinGoblin active = CoinGoblin.activeInstance;
		if (active != null && (active.isActive || active.isWaiting)) {
			return;
		}
		if (CoinGoblin.bossInstance != null && CoinGoblin.bossInstance.CanSpawn()) {
			CoinGoblin.bossInstance.Spawn();
			wavesWithoutGoblin = 0;
			return;
		}
		if (CoinGoblin.truckInstance == null || CurrWaveCount % 2 != 0) {
			return;
		}
		float chance = (float)GameParameters.baseProbabilityOfRhinoPerWave + wavesWithoutGoblin * (float)GameParameters.probRhinoIncPerMissedWave;
		if (UnityEngine.Random.value < chance) {
			CoinGoblin.truckInstance.Spawn();
			wavesWithoutGoblin = 0;
		} else {
			wavesWithoutGoblin++;
		}
	}

	private bool CanSpawnNow () {
		return !pauseBearSpawning && !pauseBearMovement && Time.timeScale > 0f
			&& Truck.instance != null && !Truck.instance.playingDeath && RoadTileManager.instance != null;
	}

	/// <summary>
	/// Bears still chasing or sitting on the truck.
	/// </summary>
	private int CountBearsInPlay (bool includeOnTruck) {
		int count = 0;
		foreach (Enemy e in activeEnemies) {
			if (e.isActive && !e.isDying && (includeOnTruck || !e.reachedTruck)) {
				count++;
			}
		}
		return count;
	}

	private IEnumerator SpawnRoutine () {
		while (true) {
			yield return new WaitForSeconds(0.5f);
			if (!CanSpawnNow()) {
				continue;
			}

			if (bearsSpawnedThisWave < bearsInWave) {
				int room = FromList(GameParameters.maxVisibleBearsList.Value, CurrWaveCount, 3) - CountBearsInPlay(true);
				if (room <= 0) {
					continue;
				}
				int group = RandomGroupSize();
				group = Mathf.Min(group, Mathf.Min(room, bearsInWave - bearsSpawnedThisWave));
				for (int i = 0; i < group; i++) {
					if (SpawnBear(false) != null) {
						bearsSpawnedThisWave++;
					}
				}
				yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeBetweenGroups, maxTimeBetweenGroups));
			} else if (crateBearThisWave && !crateBearSpawned) {
				yield return new WaitForSeconds((float)GameParameters.timeForLoneCrateBear);
				if (CanSpawnNow()) {
					crateBearSpawned = true;
					SpawnBear(true);
				}
			} else if (CountBearsInPlay(false) == 0) {
				WaveComplete();
				yield return new WaitForSeconds(timeBetweenWaves);
			}
		}
	}

	private Enemy SpawnBear (bool crateBear) {
		List<Enemy> pool = crateBear ? crateBearsAvail : bearsAvail;
		if (pool.Count == 0) {
			return null;
		}
		Enemy enemy = pool[0];
		pool.RemoveAt(0);
		activeEnemies.Add(enemy);

		currentBearOutfit = NextOutfit();
		SpawnLocInfo spawnInfo = new SpawnLocInfo();
		Vector3 loc = PickSpawnLocation(spawnInfo);

		try {
			enemy.Spawn(loc, spawnInfo, false, true);
		} catch (System.Exception e) {
			ReportError("Bear spawn failed at step " + Enemy.enemySpawnProg + ": " + e.Message);
			PutBackInPool(enemy);
			return null;
		}
		// Crate bears finish at step 9, dressed bears at 11.
		if (Enemy.enemySpawnProg < 9) {
			ReportError("Bear spawn stopped at step " + Enemy.enemySpawnProg);
		}
		return enemy;
	}

	private Vector3 PickSpawnLocation (SpawnLocInfo spawnInfo) {
		Vector3 truckPos = Truck.instance.transform.position;
		TerrainInfo.SpawnOrigin origin = RoadTileManager.instance.GetCurrTerrainSpawnOrigin();
		bool onRoad = origin == TerrainInfo.SpawnOrigin.NONE
			|| (RoadTileManager.instance.CurrTerrainSpawnsOnRoad() && UnityEngine.Random.value < (float)GameParameters.chanceOfBearOnRoad);

		if (onRoad) {
			float z = UnityEngine.Random.Range(-roadSpawnHalfWidth, roadSpawnHalfWidth);
			spawnInfo.startSide = 0;
			spawnInfo.targetZ = z;
			return new Vector3(truckPos.x - roadSpawnBehindTruck, spawnEnemyY, z);
		}

		int side;
		if (origin == TerrainInfo.SpawnOrigin.LEFT_ONLY) {
			side = 1;
		} else if (origin == TerrainInfo.SpawnOrigin.RIGHT_ONLY) {
			side = 2;
		} else {
			side = UnityEngine.Random.value < 0.5f ? 1 : 2;
		}
		spawnInfo.startSide = side;
		spawnInfo.targetZ = UnityEngine.Random.Range(-roadSpawnHalfWidth, roadSpawnHalfWidth);
		float x = truckPos.x - UnityEngine.Random.Range(sideSpawnMinBehind, sideSpawnMaxBehind);
		return new Vector3(x, spawnEnemyY, side == 1 ? -sideSpawnZ : sideSpawnZ);
	}

	private void ReportError (string msg) {
		UtilScript.LogError("EnemyManager: " + msg);
		if ((int)GameParameters.enabledBearSanityCheck == 1) {
			errorDetected = true;
		}
		if ((int)GameParameters.enabledBearSanityLogging == 1 && PushError.instance != null) {
			PushError.instance.PushErrorMessage(msg, false);
		}
	}

	#endregion

	#region Outfits

	/// <summary>
	/// A newly unlocked outfit is worn by the next few bears; otherwise a random bought outfit that
	/// the current world allows.
	/// </summary>
	private BearOutfits.OutfitDetails NextOutfit () {
		if (newOutfit != null && newOutfitBearsLeft > 0) {
			newOutfitBearsLeft--;
			return newOutfit;
		}
		return BearOutfits.GetRandomUnlockedOutfit();
	}

	public void SetNewlyUnlocked (BearOutfits.OutfitDetails outfit) {
		if ((int)GameParameters.shouldForceNewOutfit != 1) {
			return;
		}
		newOutfit = outfit;
		newOutfitBearsLeft = bearsInNewOutfit;
	}

	/// <summary>
	/// After a world change: bears start over dressed for the new world.
	/// </summary>
	public void LoadBearsByWorld (string sceneName) {
		ResetEnemies();
		newOutfit = null;
		newOutfitBearsLeft = 0;
		currentBearOutfit = BearOutfits.GetSpecificOutfit(RoadTileManager.instance.GetCurrentSceneInfo().defaultBearOutfit);
		UtilScript.Log("EnemyManager: bears for " + sceneName);
	}

	#endregion

	#region Truck seats

	private Enemy BearOnTruck (int slot) {
		if (truckSlotHolders == null || slot >= truckSlotHolders.Length) {
			return null;
		}
		Enemy e = truckSlotHolders[slot];
		if (e != null && e.isActive && e.reachedTruck && !e.isDying) {
			return e;
		}
		return null;
	}

	private bool IsSlotFree (int slot) {
		Enemy e = truckSlotHolders[slot];
		return e == null || !e.isActive || e.isDying;
	}

	public bool IsTruckZAvailable () {
		for (int i = 0; i < truckSlotHolders.Length; i++) {
			if (IsSlotFree(i)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Gives the bear the free seat nearest its own z and returns that seat's z.
	/// </summary>
	public float GetAvailableTruckZ (Enemy e) {
		ReleaseTruckZ(e);
		int best = -1;
		float bestDist = float.MaxValue;
		for (int i = 0; i < truckSlotHolders.Length; i++) {
			if (!IsSlotFree(i)) continue;
			float dist = Mathf.Abs(truckSlotZ[i] - e.transform.position.z);
			if (dist < bestDist) {
				bestDist = dist;
				best = i;
			}
		}
		if (best < 0) {
			return 0f;
		}
		truckSlotHolders[best] = e;
		return truckSlotZ[best];
	}

	public void ReleaseTruckZ (Enemy e) {
		if (truckSlotHolders == null) return;
		for (int i = 0; i < truckSlotHolders.Length; i++) {
			if (truckSlotHolders[i] == e) {
				truckSlotHolders[i] = null;
			}
		}
	}

	#endregion

	#region Taunts

	/// <summary>
	/// One bear taunts at a time.
	/// </summary>
	public bool CanPlayTaunt () {
		return Time.time >= tauntsBlockedUntil;
	}

	public void BlockTaunts () {
		tauntsBlockedUntil = Time.time + tauntBlockTime;
	}

	#endregion

	#region Weapon dialogs

	public void AddPendingUnlock (GrenadeManager.GrenadeType type) {
		if (!pendingWeaponUnlockDialogs.Contains(type)) {
			pendingWeaponUnlockDialogs.Add(type);
		}
	}

	public void RemovePendingUnlock (GrenadeManager.GrenadeType type) {
		pendingWeaponUnlockDialogs.Remove(type);
	}

	public void AddPendingLeveled (GrenadeManager.GrenadeType type) {
		if (!pendingWeaponLeveledDialogs.Contains(type)) {
			pendingWeaponLeveledDialogs.Add(type);
		}
	}

	public void RemovePendingLeveled (GrenadeManager.GrenadeType type) {
		pendingWeaponLeveledDialogs.Remove(type);
	}

	/// <summary>
	/// At game over: shows each weapon unlocked or levelled up this round whose dialog the player
	/// has not seen, one after another, each waiting for the previous to close.
	/// </summary>
	public IEnumerator PlayUnlockLevelDialogs () {
		foreach (GrenadeManager.GrenadeType type in pendingWeaponUnlockDialogs.ToArray()) {
			RemovePendingUnlock(type);
			if (Menu.instance.ShowWeaponLevelDialog(type, false, false)) {
				while (WeaponLevelDialog.instance.isActive) {
					yield return null;
				}
			}
		}
		foreach (GrenadeManager.GrenadeType type in pendingWeaponLeveledDialogs.ToArray()) {
			RemovePendingLeveled(type);
			if (Menu.instance.ShowWeaponLevelDialog(type, true, false)) {
				while (WeaponLevelDialog.instance.isActive) {
					yield return null;
				}
			}
		}
	}

	#endregion
}
