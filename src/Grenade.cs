using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One pooled throwable weapon. GrenadeManager hands it out and takes it back; LaunchBombs throws
/// it. Exploding weapons go off on their first contact with the road or an enemy, the others hit
/// what they touch and are collected a little later.
/// </summary>
public class Grenade : MonoBehaviour {

	/// <summary>
	/// Payload of an explosion, handed to everything within the radius. The radius bands are
	/// fractions of the radius.
	/// </summary>
	public class ExplosionInfo {
		public int explosionId;
		public GrenadeManager.GrenadeType grenadeType;
		public float power;
		public float radius;
		public float radiusPercentExplode;
		public float radiusPercentSwerveDie;
		public float radiusPercentCharLive;
		public float x;
		public float z;
	}

	/// <summary>
	/// Payload of a direct hit by a weapon that does not explode.
	/// </summary>
	public class NonExplosionInfo {
		public Grenade grenade;
		public GrenadeManager.GrenadeType grenadeType;
		public ContactPoint[] contacts;
	}

	private static int lastExplosionId = 0;

	public GrenadeManager.GrenadeType weaponType = GrenadeManager.GrenadeType.Rock;
	public InventoryManager.ComsumableType consumableType = InventoryManager.ComsumableType.None;

	public bool explodes = true;
	/// <summary>
	/// Sticky weapons (darts, stars, plungers) stay stuck in what they hit until collected.
	/// </summary>
	public bool sticksToTarget = false;
	public bool shouldBounceOfBikes = false;

	public float defaultPowerFactor = 20f;
	public float radiusFactor = 4f;
	public float radiusPercentExplode = 0.4f;
	public float radiusPercentSwerveDie = 0.7f;
	public float radiusPercentCharLive = 1f;
	public float reloadTime = 0.7f;
	/// <summary>
	/// ClusterSplit pieces dropped when this explodes; the weapon's upgrade adds extra ones.
	/// </summary>
	public int clusterSplits = 0;

	public Vector3 initialAngle = Vector3.zero;
	public Vector3 torque = new Vector3(0f, 0f, 20f);
	public float maxFlightTime = 4f;

	public ParticleHelper Trail;
	public ParticleHelper fuseParticles;
	public GameObject[] levelMeshes;
	public string[] hitSounds;
	public string[] fuseSounds;

	[HideInInspector]
	public string explosionKey;
	[HideInInspector]
	public bool alreadyCollected = false;
	[HideInInspector]
	public bool deflectForceApplied = false;

	private bool isArmed = false;
	private bool hasExploded = false;
	private bool fuseLit = false;
	private bool soundsEnabled = true;
	private bool hitEnemy = false;
	private bool landed = false;
	private float flightTime = 0f;
	private float timeSinceHit = 0f;
	private Renderer[] myRenderers;
	private BurnNearObjects burner;

	void Awake () {
		myRenderers = GetComponentsInChildren<Renderer>();
		burner = GetComponent<BurnNearObjects>();
		if (string.IsNullOrEmpty(explosionKey)) {
			explosionKey = weaponType.ToString();
		}
	}

	private GrenadeUpgrade Upgrade {
		get {
			if (GrenadeUpgradeManager.instance == null) {
				return null;
			}
			return GrenadeUpgradeManager.instance.GetGrenadeUpgrade(weaponType);
		}
	}

	public float UpgradeLevel {
		get {
			GrenadeUpgrade upgrade = Upgrade;
			return upgrade != null ? upgrade.GetCurrentLevel() : 0;
		}
	}

	public float UpgradedCritChance {
		get {
			GrenadeUpgrade upgrade = Upgrade;
			return upgrade != null ? upgrade.GetCritChance() : 0f;
		}
	}

	/// <summary>
	/// Never below a tenth of a second, whatever the upgrade takes off.
	/// </summary>
	public float UpgradedReloadTime {
		get {
			GrenadeUpgrade upgrade = Upgrade;
			float reduceBy = upgrade != null ? upgrade.GetReduceReloadTimeBy() : 0f;
			return Mathf.Max(0.1f, reloadTime - reduceBy);
		}
	}

	/// <summary>
	/// Shows or hides the weapon. Hiding also switches off its collider and effects; showing leaves
	/// the collider to the caller.
	/// </summary>
	public void SetActive (bool active) {
		if (myRenderers == null) {
			myRenderers = GetComponentsInChildren<Renderer>();
		}
		foreach (Renderer r in myRenderers) {
			if (r) r.enabled = active;
		}
		if (!active) {
			if (collider != null) collider.enabled = false;
			StopFuse();
			if (Trail) Trail.Deactivate();
			isArmed = false;
		} else {
			UpdateMesh();
		}
	}

	/// <summary>
	/// Shows the model for the weapon's current upgrade level, when it has one per level.
	/// </summary>
	public void UpdateMesh () {
		if (levelMeshes == null || levelMeshes.Length == 0) {
			return;
		}
		int level = Mathf.Clamp((int)UpgradeLevel, 0, levelMeshes.Length - 1);
		for (int i = 0; i < levelMeshes.Length; i++) {
			if (levelMeshes[i] != null) {
				levelMeshes[i].SetActive(i == level);
			}
		}
	}

	/// <summary>
	/// Readies the weapon for a new flight: it explodes or hits once, and can be collected again.
	/// </summary>
	public void ArmBomb () {
		isArmed = true;
		hasExploded = false;
		hitEnemy = false;
		landed = false;
		alreadyCollected = false;
		deflectForceApplied = false;
		flightTime = 0f;
		timeSinceHit = 0f;
	}

	public void StartFuse () {
		fuseLit = true;
		if (fuseParticles) fuseParticles.ActivateAndPlay();
		if (soundsEnabled && audio != null && fuseSounds != null && fuseSounds.Length > 0) {
			SoundManager.instance.PlaySoundFromResources(fuseSounds, audio, true, 1f, false);
		}
	}

	public void StopFuse () {
		fuseLit = false;
		if (fuseParticles) fuseParticles.Deactivate();
		if (audio != null) audio.Stop();
	}

	public void EnableSounds (bool enabl) {
		soundsEnabled = enabl;
		if (audio == null) return;
		if (!enabl) {
			audio.Stop();
		} else if (fuseLit && audio.clip != null && SoundManager.instance.SoundEnabled()) {
			audio.Play();
		}
	}

	public void PlayHitSound () {
		if (hitSounds != null && hitSounds.Length > 0) {
			SoundManager.instance.PlaySoundFromResources(hitSounds, audio, true, 1f, true);
		}
	}

	public void AddTorque () {
		rigidbody.AddTorque(torque * (UnityEngine.Random.value < 0.5f ? -1f : 1f));
	}

	/// <summary>
	/// Called by LaunchBombs right after the throw impulse.
	/// </summary>
	public void LaunchedWithYForce (float yForce) {
		flightTime = 0f;
		GrenadeManager.instance.lastThrown = this;
		GrenadeManager.instance.countThrown++;
	}

	private bool IsFlying () {
		return isArmed && !hasExploded && collider != null && collider.enabled && rigidbody != null && !rigidbody.isKinematic;
	}

	void Update () {
		if (alreadyCollected) return;

		if (hitEnemy || landed) {
			// Things that hit and did not explode lie, roll or stick for a while before going
			// back.
			timeSinceHit += Time.deltaTime;
			if (timeSinceHit > (float)GameParameters.weaponStickTime) {
				GrenadeManager.instance.CollectGrenade(this);
			}
			return;
		}

		if (!IsFlying()) return;

		flightTime += Time.deltaTime;
		// A throw that never lands anywhere (off the road, under the world) still ends.
		if (flightTime > maxFlightTime || transform.position.y < -10f) {
			if (explodes) {
				Explode();
			} else {
				GrenadeManager.instance.CollectGrenade(this);
			}
		}
	}

	void OnCollisionEnter (Collision collision) {
		HandleContact(collision.collider, collision.contacts);
	}

	void OnTriggerEnter (Collider other) {
		// Triggers only count when they belong to an enemy (vehicle hit boxes), and only for
		// exploding weapons: the hit boxes deal with everything else themselves.
		if (explodes && (other.GetComponent<EnemyCollider>() != null || other.GetComponent<RhinoCollider>() != null)) {
			HandleContact(other, new ContactPoint[0]);
		}
	}

	private void HandleContact (Collider other, ContactPoint[] contacts) {
		if (!IsFlying() || other == null) return;
		if (other.CompareTag("Grenade")) return;
		if (Truck.instance != null && other.transform.IsChildOf(Truck.instance.transform)) return;

		EnemyCollider enemyCollider = other.GetComponent<EnemyCollider>();
		RhinoCollider rhinoCollider = other.GetComponent<RhinoCollider>();
		bool isEnemy = enemyCollider != null || rhinoCollider != null;
		if (other.isTrigger && !isEnemy) return;

		if (explodes) {
			Explode();
			return;
		}

		if (hitEnemy) return;

		if (isEnemy) {
			hitEnemy = true;
			PlayHitSound();
			NonExplosionInfo info = new NonExplosionInfo();
			info.grenade = this;
			info.grenadeType = weaponType;
			info.contacts = contacts;
			other.gameObject.SendMessage("EnemyHitByNonExploding", info, SendMessageOptions.DontRequireReceiver);

			if (weaponType == GrenadeManager.GrenadeType.Plunger && enemyCollider != null && enemyCollider.isFaceCollider) {
				enemyCollider.DoPlungerFaceDeath(transform);
			} else if (sticksToTarget) {
				rigidbody.isKinematic = true;
				transform.parent = other.transform;
			}

			if (burner != null) {
				burner.BurnObject(other.gameObject);
			}
		} else if (!landed) {
			// Bales keep rolling into bikes after landing until they are collected.
			landed = true;
			PlayHitSound();
		}
	}

	/// <summary>
	/// Builds the explosion once, shows it, hands it to every enemy in the radius (nukes reach all
	/// of them) and returns the weapon to the pool.
	/// </summary>
	public void Explode () {
		if (hasExploded) return;
		hasExploded = true;
		isArmed = false;

		Vector3 pos = transform.position;
		GrenadeUpgrade upgrade = Upgrade;

		ExplosionInfo info = new ExplosionInfo();
		info.explosionId = ++lastExplosionId;
		info.grenadeType = weaponType;
		info.power = defaultPowerFactor * (upgrade != null ? upgrade.GetPowerMultiplier() : 1f);
		info.radius = radiusFactor * (upgrade != null ? upgrade.GetRadiusMultiplier() : 1f);
		info.radiusPercentExplode = radiusPercentExplode;
		info.radiusPercentSwerveDie = radiusPercentSwerveDie;
		info.radiusPercentCharLive = radiusPercentCharLive;
		info.x = pos.x;
		info.z = pos.z;

		ExplosionManager.instance.ExplodeOne(pos, explosionKey, upgrade != null ? upgrade.GetVisualRadiusMultiplier() : 1f);

		bool isNuke = weaponType == GrenadeManager.GrenadeType.Nuke || weaponType == GrenadeManager.GrenadeType.BossNuke;
		ApplyExplosion(info, pos, isNuke);

		if (burner != null) {
			burner.BurnNear(pos);
		}

		if (isNuke) {
			if (Hud.instance != null) Hud.instance.NukeFlash();
			Truck.instance.QuickShake(1f);
		}

		int splits = clusterSplits + (upgrade != null ? upgrade.GetExtraClusters() : 0);
		if (splits > 0) {
			DropClusterSplits(pos, splits);
		}

		GrenadeManager.instance.CollectGrenade(this);
	}

	private void ApplyExplosion (ExplosionInfo info, Vector3 pos, bool hitsEverything) {
		List<Enemy> enemiesHit = new List<Enemy>();
		List<GameObject> othersHit = new List<GameObject>();

		if (hitsEverything) {
			foreach (Enemy e in FindObjectsOfType(typeof(Enemy))) {
				if (e.isActive && !enemiesHit.Contains(e)) enemiesHit.Add(e);
			}
			if (CoinGoblin.activeInstance != null && CoinGoblin.activeInstance.isActive) {
				CoinGoblin.activeInstance.ApplyDamageFromExplosion(info);
			}
		}

		foreach (Collider c in Physics.OverlapSphere(pos, info.radius)) {
			if (c == null || c == collider) continue;
			Enemy owner = FindEnemy(c);
			if (owner != null) {
				if (!enemiesHit.Contains(owner)) enemiesHit.Add(owner);
				continue;
			}
			if (!othersHit.Contains(c.gameObject)) {
				othersHit.Add(c.gameObject);
				// Rhino colliders, the armoured truck and the player's truck take it from here;
				// the armoured truck ignores a second call with the same explosion id.
				c.gameObject.SendMessageUpwards("ApplyDamageFromExplosion", info, SendMessageOptions.DontRequireReceiver);
			}
		}

		foreach (Enemy e in enemiesHit) {
			e.ApplyDamageFromExplosion(info);
		}
	}

	private static Enemy FindEnemy (Collider c) {
		EnemyCollider enemyCollider = c.GetComponent<EnemyCollider>();
		if (enemyCollider != null && enemyCollider.enemyObject != null) {
			return enemyCollider.enemyObject;
		}
		for (Transform t = c.transform; t != null; t = t.parent) {
			Enemy e = t.GetComponent<Enemy>();
			if (e != null) return e;
		}
		return null;
	}

	/// <summary>
	/// Drops the split pieces around the blast from the free ClusterSplit pool.
	/// </summary>
	private void DropClusterSplits (Vector3 pos, int count) {
		int free = 0;
		foreach (Grenade g in GrenadeManager.instance.GetComponentsInChildren<Grenade>()) {
			if (g.weaponType == GrenadeManager.GrenadeType.ClusterSplit && g != this) free++;
		}
		count = Mathf.Min(count, free);
		for (int i = 0; i < count; i++) {
			float angle = (360f / count) * i * Mathf.Deg2Rad;
			Vector3 loc = pos + new Vector3(Mathf.Cos(angle) * 1.5f, 1f, Mathf.Sin(angle) * 1.5f);
			GrenadeManager.instance.DropGrenadeAtLocation(GrenadeManager.GrenadeType.ClusterSplit, loc, 0);
		}
	}
}
