/*
 * A vehicle enemy that carries riders and pursues the player's truck. It sits hidden under
 * `Truck.instance` until `Spawn`, which adds an intersection road tile and waits for it to come
 * into range. It then drives in from one side, pulls alongside to hover for a set time and leaves
 * ahead of the truck. `LateUpdate` drives that path as a state machine over
 * `doneA`/`doneB`/`doneC`, `isHovering` and `isDoneHovering`. Hits from grenades, explosions,
 * napalm and burning feed `Hit` and `CheckHitPoints`, which drop coins, show damage and, on a
 * kill, pay out, broadcast mission messages and run `DoExplosion`. Every path ends in
 * `Deactivate`. The static `truckInstance`, `bossInstance` and `activeInstance` fields are shared
 * between the regular and boss instances and pick hover times, mission enemy types and UI updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinGoblin : MonoBehaviour
{
    /// <summary>
    /// Set in `Spawn` to whichever instance spawned last. `DoHover`, `CheckHitPoints` and
    /// `FireDamageOverTime` compare it with `truckInstance` and `bossInstance` to choose the hover
    /// time, the mission enemy type and whether to refresh the boss health UI.
    /// </summary>
    public static CoinGoblin activeInstance;

    // Might want to use the bool, but to be safe...
    public static CoinGoblin truckInstance;
    /// <summary>
    /// Assigned in `Awake` when the GameObject name contains "Boss". `Hit` reads
    /// `bossInstance.isActive` and casts it to `BossBear` with no null check, so a boss instance
    /// must have run `Awake` before any hit lands.
    /// </summary>
    public static CoinGoblin bossInstance;

    /// <summary>
    /// Resource paths handed as a whole array to `SoundManager.PlaySoundFromResources`.
    /// `PlayDamageSounds` uses this one on every non-lethal hit.
    /// </summary>
    public string[] RhinoDamageSounds = new string[] { "Sounds/Game/SndGame_rhino_hit1", "Sounds/Game/SndGame_rhino_hit2", "Sounds/Game/SndGame_rhino_hit3" };
    /// <summary>
    /// Played through `PiecesAudioSource` when a non-teddy fall-off piece is knocked loose.
    /// `BearEjectSound` plays instead when the piece's name contains "teddy".
    /// </summary>
    public string[] TruckDamageSounds = new string[] { "Sounds/Game/SndGame_truck_destroy1", "Sounds/Game/SndGame_truck_destroy2", "Sounds/Game/SndGame_truck_destroy3" };
    public string[] BearEjectSound = new string[] { "Sounds/Game/SndGame_bear_die3" };

    /// <summary>
    /// The horn plays one second after the squeal on entry, and also goes to `CoinManager` with the
    /// kill payout.
    /// </summary>
    public AudioSource HornSource;
    public AudioSource ExplodeSource;
    public AudioSource SquealSource;
    public AudioSource RhinoDeathSource;
    public AudioSource PiecesAudioSource;
    public AudioSource TruckCrashSource;

    /// <summary>
    /// Set in `Spawn` to `GameParameters.truckSpeed + speedDiff`, so the vehicle gains on the
    /// player's truck by 3 units per second before the distance scaling in `AdvanceInWorld`.
    /// </summary>
    private float speed = 0.0f;
    private float speedDiff = 3f;

	/// <summary>
	/// Restored from `startHitPoints` on each `Spawn`. `startHitPoints` is read once in `Awake` and
	/// is the base for the 50% and 25% scorch thresholds and the fall-off-piece fractions.
	/// </summary>
	protected int hitPoints;
    protected int startHitPoints;

    public Transform coinSpawn = null;
    public ParticleHelper coinParticles;

	/// <summary>
	/// These are local positions under `Truck.instance`, because `WaitForIntersection` assigns
	/// `localPosition` before unparenting. Point 1 sits at z = +13 and is used for `RIGHT_ONLY`
	/// terrain; point 2 sits at z = -13 and is used for `LEFT_ONLY`.
	/// </summary>
	private Vector3 spawnPoint1 = new Vector3( -15.0f, 0.7f, 13.0f );
	private Vector3 spawnPoint2 = new Vector3( -15.0f, 0.7f, -13.0f );
	private Vector3 spawnPoint3 = new Vector3( -75.0f, 0.7f, 0.0f );
	
	/// <summary>
	/// An x offset from the player truck: while the vehicle is more than 9 units behind it,
	/// `LateUpdate` steers toward this point's z, and passing it ends phase A.
	/// </summary>
	[HideInInspector]
	public Vector3 firstTargetPoint = new Vector3( -9.0f, 0.7f, 0.0f );
	/// <summary>
	/// The hover lanes, 10 units ahead of the truck at z = -3.5 or +3.5. `Spawn` picks one at
	/// random, paired with the `pastTruck` point on the same side, and `DoHover` reuses their z
	/// values to choose the lane after hovering.
	/// </summary>
	private Vector3 besideTruckTargetPoint1 = new Vector3(10.0f, 0.7f, -3.5f );
	private Vector3 besideTruckTargetPoint2 = new Vector3(10.0f, 0.7f, 3.5f );
    private Vector3 besideTruckTargetPoint = new Vector3(0.0f, 0.7f, 0.0f);

    /// <summary>
    /// Once the vehicle's x passes the truck's x plus 20, `LateUpdate` deactivates it as escaped.
    /// </summary>
    private Vector3 pastTruckTargetPoint1 = new Vector3(20f, 0.7f, -3.5f);
    private Vector3 pastTruckTargetPoint2 = new Vector3(20f, 0.7f, 3.5f);
    private Vector3 pastTruckTargetPoint = new Vector3(0.0f, 0.7f, 0.0f);

    /// <summary>
    /// Always overwritten in `Spawn`, because the `LEFT_ONLY` and `RIGHT_ONLY` branches and the
    /// `TerrainAllowsBothSides` branch together cover every origin value.
    /// </summary>
    private Vector3 spawnPoint = new Vector3(0.0f, 0.7f, 0.0f);

    /// <summary>
    /// Added to the spawn point and to every target point, so it shifts the whole path.
    /// </summary>
    public Vector3 spawnOffset = Vector3.zero;

    /// <summary>
    /// The world z that `AdjustZPosition` eases toward every frame. `LateUpdate`, `DoHover`,
    /// `SwerveRoutine` and `SetSwerve` all write it. `swerveAmount` is the size of the big swerve
    /// that `SwerveRoutine` makes from the centre line.
    /// </summary>
    protected float swerveOffset = 0.0f;
    protected float swerveAmount = 2.6f;

    /// <summary>
    /// `isWaiting` covers the time from `Spawn` until the intersection comes into range, and
    /// `isActive` covers from then until `Deactivate`; `Spawn` refuses to run while either is set.
    /// `isDead` is set by a kill and cleared on the next activation.
    /// </summary>
    [HideInInspector]
	public bool isActive = false;
    [HideInInspector]
    public bool isWaiting = false;
    [HideInInspector]
    public bool isDead = false;

    /// <summary>
    /// `isHovering` is true while `DoHover` runs and the x gap to the truck is pinned.
    /// `isDoneHovering` is set when hovering ends, and both are cleared on activation.
    /// </summary>
    protected bool isHovering = false;
    private bool isDoneHovering = false;

    /// <summary>
    /// While |z| is at least 3 plus `startTurnAtOffset` (a random whole number from 0 to 3),
    /// `LateUpdate` only slides the vehicle toward z = 0. For example, with an offset of 2 it
    /// leaves z = 13 and only starts the path logic inside |z| &lt; 5.
    /// </summary>
    private float startTurnToTruckAt = 3f;
    private float durationTurnToTruck = 0.45f;

    /// <summary>
    /// The truck-to-vehicle x gap captured when hovering starts. It is subtracted from the truck's
    /// x every frame, so the gap stays fixed while the truck moves.
    /// </summary>
    private float hoverXOffset = 0.0f;

    /// <summary>
    /// The local pose under `Truck.instance` captured in `Awake`; `Deactivate` restores it so the
    /// vehicle is hidden back in place between spawns.
    /// </summary>
    private Vector3 initPos;
    private Quaternion initRot;
    private Transform myTransform;
    public ModelExploder truckExploder;
    public ModelExploder[] rhinoExploders;

    public Animation truckAnimation;
    public Animation driverAnimation;
    public Animation riderAnimation;
    public Animation topRiderAnimation;

    private string anim_damage = "damage1";
    private string anim_death = "death";
    private string anim_idle = "idle";
    private string anim_driver = "brinks1_idle";
    private string anim_rider = "idle";
    private string anim_topRider = "shotgunIdle";

    public int points = 0;

    public GameObject truckMain;
    public GameObject rhinoColliderParent;
    /// <summary>
    /// The colliders under `rhinoColliderParent`. They are enabled on activation and disabled in
    /// `Awake`, on a kill and in `Deactivate`.
    /// </summary>
    private Collider[] myColliders;
    private Collider myCollider;
    private Rigidbody myRigidbody;

    // So we can turn em on/off when they spawn:
    private Renderer[] allChildRenderers;
    /// <summary>
    /// Cached once in `Awake` and toggled together by `SetActive`.
    /// </summary>
    private Collider[] allChildColliders;
    private Rigidbody[] allChildRigidbodies;

    // Used to ensure we don't instantly "hit" the guy and continually
    // hit him when overlapping colliders
    private int lastExplosionId = -1;

    /// <summary>
    /// `lastHitWith` records the weapon of the latest damage and is sent with the `OnDestroyedWith`
    /// mission broadcasts.
    /// </summary>
    private BurnNearObjects.BurnData burnData;
    public Renderer Shadow;
    public ParticleHelper blackSmoke;
    public ParticleHelper[] DirtParticles;

    // Used for conditional crits (for Gadgets)
    private GrenadeManager.GrenadeType lastHitWith;
    /// <summary>
    /// `isBurning` keeps `OnNapalm` from starting a second `FireDamageOverTime`. `burnTime` is
    /// shared with the running coroutine, so a new `OnNapalm` call restarts the remaining burn
    /// time.
    /// </summary>
    private bool isBurning = false;
    private float burnTime;
    private bool isBeingBurnedByNapalm = false;

    // Materials and random pieces used for visual damage
    public Material truckMaterial;
    public Texture scorchVehicle;
    public Material[] bearMaterials;
    public Texture scorchBear;
    public Transform[] fallOffPieces;
    /// <summary>
    /// Refilled from `fallOffPieces` on every `Spawn`. `CheckHitPoints` removes each piece as it is
    /// knocked loose, so a piece never drops twice in one run.
    /// </summary>
    private List<Transform> currFallOffPieces;
    /// <summary>
    /// Lowered by one for each "teddy" piece knocked loose. On a kill, `SendBearKilledMessages`
    /// sends this count plus one bear broadcasts; for example, with 2 left it sends 3.
    /// </summary>
    protected int numExtraBears = 2;

    // Cache the last grenade we were hit by so we can ignore the frag's second collision
    private Grenade lastGrenade;

    /// <summary>
    /// `LateUpdate`'s path progress. `doneA` is set once the vehicle reaches the hover band,
    /// `doneB` once it has left hovering, and `doneC` once it is past the truck; `Spawn` clears all
    /// three.
    /// </summary>
    private Vector3 nextTarget;
    private bool doneA;
    private bool doneB;
    private bool doneC;

    private Vector2[] blockOffsetSquares = new Vector2[] { new Vector2(1f, 0f), new Vector2(-1f, 0f), new Vector2(1f, -1f), new Vector2(0f, -1f), new Vector2(-1f, -1f) };

    /// <summary>
    /// `Awake` must finish before anything spawns. It captures health, registers the static
    /// instance by name, turns off collision detection and every collider, caches the child
    /// components, then hides everything with `SetActive(false)`.
    /// </summary>
    protected virtual void Awake()
    {
        hitPoints = (int)GameParameters.truckBearStartHealth;
        startHitPoints = hitPoints;

        myTransform = transform;
        myRigidbody = rigidbody;
        // Any object whose name lacks "Boss" becomes `truckInstance`, so the last such object to
        // wake wins.
        if (name.Contains("Boss")) bossInstance = this;
        else truckInstance = this;

        myRigidbody.detectCollisions = false;

        // `rhinoColliderParent` must be assigned, since its child colliders are fetched here
        // without a null check.
        myColliders = rhinoColliderParent.GetComponentsInChildren<Collider>();
        foreach (Collider myCol in myColliders) myCol.enabled = false;

        myCollider = collider;
        if (myCollider != null) {
            myCollider.enabled = false;
        }

        if(truckExploder) truckExploder.DisableColliders();

        foreach (ModelExploder rhinoExploder in rhinoExploders) rhinoExploder.DisableColliders();

        initPos = myTransform.localPosition;
        initRot = myTransform.localRotation;

        // Get shadow and truck and set inactive to save performance
        allChildRenderers = GetComponentsInChildren<Renderer>();
        allChildColliders = GetComponentsInChildren<Collider>();
        allChildRigidbodies = GetComponentsInChildren<Rigidbody>();

        // Called after the caches above are filled, because `SetActive` iterates over them.
        SetActive(false);
    }

    protected virtual void Start()
    {
        // Parenting to the player truck keeps the hidden vehicle and its local spawn points moving
        // with it until `WaitForIntersection` unparents it.
        myTransform.parent = Truck.instance.transform;
        // Paired with the unregister call in `SafeDestroy`.
        SoundManager.instance.RegisterSourceForPause(audio);
    }

    public void Reset()
    {
        // Returns the vehicle to its hidden, parented pre-spawn state.
        Deactivate();
    }

    /// <summary>
    /// Each rider loops its own idle clip; the `driver`, `rider` and `topRider` clips stay in step
    /// with the idles that `Anim1Then2` returns to.
    /// </summary>
    protected virtual void StartAnimations()
    {
        AnimUtil.PlayAnimation(driverAnimation, anim_driver, true, 1f);
        AnimUtil.PlayAnimation(riderAnimation, anim_rider, true, 1f);
        AnimUtil.PlayAnimation(topRiderAnimation, anim_topRider, true, 1f);
        AnimUtil.PlayAnimation(truckAnimation, anim_idle, true, 1f);
    }

    protected virtual void StopAnimations()
    {
        // `truckAnimation` is stopped without a null check, unlike the rider animations, so it
        // must be assigned.
        truckAnimation.Stop();
        if (driverAnimation != null) driverAnimation.Stop();
        if (riderAnimation != null) riderAnimation.Stop();
        if (topRiderAnimation != null) topRiderAnimation.Stop();
    }

    // Activate Rhino for game
    public void SetActive(bool active)
    {
        // This toggles visibility and colliders only; collision detection on the `Rigidbody` is
        // handled separately by `WaitForIntersection` and `Deactivate`.
        if (!active) {
            StopAnimations();
        } else {
            StartAnimations();
        }
        foreach (Renderer rend in allChildRenderers) rend.enabled = active;
        foreach (Collider col in allChildColliders) col.enabled = active;

        // Every child rigidbody is made kinematic on both true and false calls. Only a piece
        // knocked loose in `CheckHitPoints` is switched to physics.
        foreach (Rigidbody rb in allChildRigidbodies) rb.isKinematic = true;

        if(truckExploder){
            truckExploder.gameObject.SetActiveRecursively(true);
        }

        foreach(ParticleHelper part in DirtParticles)
            part.ActivateAndPlay(null, 10);
    }

    /// <summary>
    /// `Spawn` rebuilds the models and resets per-run state, picks a side and a lane, adds an
    /// intersection tile and hands off to `WaitForIntersection`. The vehicle stays waiting and off
    /// the road until that coroutine activates it.
    /// </summary>
    public virtual void Spawn()
    {
        // A second call while a run is in progress only logs a warning and returns.
        if (isActive || isWaiting) {
            Debug.LogWarning("CoinGoblin is still active "+isActive+" or waiting "+isWaiting);
            return;
        }
        
        // Set before anything else so hover timing and kill messages refer to this instance.
        activeInstance = this;

        // The exploders are rebuilt from the previous death before being shown again.
        if (rhinoExploders != null) {
            foreach(ModelExploder rhino in rhinoExploders)
                rhino.Reconstruct();
        }
        
        if(truckExploder)
            truckExploder.Reconstruct();

        // Random pieces fall off based on how damaged the truck is
        currFallOffPieces = new List<Transform>();
        // Copies the references, so removing entries during play leaves `fallOffPieces` intact;
        // the fall-off threshold divides by its length.
        currFallOffPieces.AddRange(fallOffPieces);

        // Remove the lightmap from the truck
        if(truckMaterial != null)
            truckMaterial.SetTexture("_LightmapTex", null);
        foreach(Material mat in bearMaterials)
            mat.SetTexture("_LightmapTex", null);

        SetActive(true);

        // Stops any hover left over from an earlier run.
        StopCoroutine("DoHover");
        isWaiting = true;

        // Fixed-side terrain chooses the spawn point here; on other terrain the side is chosen
        // randomly just below and again when the intersection arrives.
        if (RoadTileManager.instance.GetCurrTerrainSpawnOrigin() == TerrainInfo.SpawnOrigin.LEFT_ONLY) {
            spawnPoint = spawnPoint2 + spawnOffset;
        } else if (RoadTileManager.instance.GetCurrTerrainSpawnOrigin() == TerrainInfo.SpawnOrigin.RIGHT_ONLY) {
            spawnPoint = spawnPoint1 + spawnOffset;
        }

        // The hover lane and the exit point are picked as a pair, so the vehicle exits on the same
        // side it hovered.
        if (UnityEngine.Random.value < 0.5f) {
            besideTruckTargetPoint = besideTruckTargetPoint1;
            pastTruckTargetPoint = pastTruckTargetPoint1;
        } else {
            besideTruckTargetPoint = besideTruckTargetPoint2;
            pastTruckTargetPoint = pastTruckTargetPoint2;
        }

        if (TerrainAllowsBothSides())
            spawnPoint = UnityEngine.Random.value < 0.5f ? spawnPoint1 + spawnOffset : spawnPoint2 + spawnOffset;
        // The speed is re-read on each spawn, so changes to `GameParameters.truckSpeed` take
        // effect on the next run.
        speed = (float)GameParameters.truckSpeed + speedDiff;
        hitPoints = startHitPoints;

        doneA = false;
        doneB = false;
        doneC = false;

        if (Shadow != null) {
            Shadow.gameObject.SetActiveRecursively(true);
            Shadow.enabled = true;
        }

		// The vehicle appears only once this tile reaches the threshold checked in
		// `WaitForIntersection`.
		RoadCollider intersection = RoadTileManager.instance.AddIntersectionTile();
        StartCoroutine(WaitForIntersection(intersection));

        // Resets the bear count used by `SendBearKilledMessages` to both extra bears.
        numExtraBears = 2;
	}

    private float startTurnAtOffset = 0f;

    /// <summary>
    /// The current terrain lets the vehicle come from either side (neither LEFT_ONLY nor RIGHT_ONLY).
    /// </summary>
    bool TerrainAllowsBothSides()
    {
        TerrainInfo.SpawnOrigin origin = RoadTileManager.instance.GetCurrTerrainSpawnOrigin();
        return origin != TerrainInfo.SpawnOrigin.LEFT_ONLY && origin != TerrainInfo.SpawnOrigin.RIGHT_ONLY;
    }

    /// <summary>
    /// Polls once per frame until the intersection's start point has an x no greater than
    /// `spawnPoint.x` plus the truck's x minus 18. For example, with `spawnPoint.x` at -15 and the
    /// truck at x = 100, it waits until the start point's x is 67 or less. It then finishes the
    /// spawn.
    /// </summary>
    IEnumerator WaitForIntersection(RoadCollider intersection)
    {
        int waited = 0;
        while (intersection.startPoint.transform.position.x > spawnPoint.x + Truck.instance.transform.position.x - 18f) {
            yield return new WaitForEndOfFrame();
        }
        // The side is picked again here when the terrain allows both sides.
        if (TerrainAllowsBothSides())
            spawnPoint = UnityEngine.Random.value < 0.5f ? spawnPoint1 + spawnOffset : spawnPoint2 + spawnOffset;
        // Flags are cleared only here, after the wait, so the vehicle counts as waiting for the
        // whole approach of the intersection.
        isWaiting = false;
        isHovering = false;
        isDoneHovering = false;
        isDead = false;
        
        // If the player's truck is playing its death, the spawn is abandoned and the vehicle goes
        // straight back to its hidden state.
        if(Truck.instance.playingDeath) {
            Deactivate();
            yield break;
        }

        // The local position is applied while still parented, so it is relative to the truck.
        // Unparenting afterwards keeps that world position and lets the vehicle move on its own.
        myTransform.localPosition = spawnPoint;
        myTransform.parent = null;

        // Looks at the point with the same x and y on z = 0, so the vehicle first faces across the
        // road toward the centre line.
        myTransform.LookAt(new Vector3(myTransform.position.x, myTransform.position.y, 0));
        
        lastExplosionId = -1;

        // Collision detection is turned back on only now, so hits during the wait are ignored.
        myRigidbody.detectCollisions = true;

		isActive = true;
        
        OnActivated();

        // The integer overload of `Random.Range` returns 0 to 3; the value widens the band in
        // which `LateUpdate` starts the path logic.
        startTurnAtOffset = UnityEngine.Random.Range(0, 4);

        // Then it eases to a yaw of 90 degrees over `durationTurnToTruck`, which faces +x, the
        // direction `AdvanceInWorld` moves it and in which the path targets lie.
        myTransform.localEularAnglesTo(durationTurnToTruck, new Vector3(0, 90, 0));

        if (SoundManager.instance.SoundEnabled() && audio && audio.clip != null) {
            audio.Play();
        }

        PlayEntranceSounds();

        // The hit colliders are enabled only after the vehicle has been placed, so nothing
        // registers hits at its hidden position.
        foreach (Collider myCol in myColliders) {
            myCol.enabled = true;
        }

        myCollider.enabled = true;

        // The exploder pieces are shown but keep their colliders off, so hits land on the main and
        // rider colliders, not on the pieces.
        if(truckExploder) {
            truckExploder.EnableRenderers();
            truckExploder.DisableColliders();
        }

        if (rhinoExploders != null) {
            foreach (ModelExploder rhinoExploder in rhinoExploders) rhinoExploder.EnableRenderers();
            foreach (ModelExploder rhinoExploder in rhinoExploders) rhinoExploder.DisableColliders();
        }
    }

    /// <summary>
    /// A hook called once per activation, after `isActive` is set and before the entrance sounds
    /// play; it is empty here.
    /// </summary>
    protected virtual void OnActivated()
    {
        
    }

    /// <summary>
    /// The squeal plays at once and the horn follows one second later, each at its source's own
    /// volume.
    /// </summary>
    protected virtual void PlayEntranceSounds()
    {
        SoundManager.instance.PlaySoundFromResources(soundSqueal, SquealSource, false, SquealSource.volume);
        SoundManager.instance.PlaySoundFromResourcesDelayed(soundHorn, HornSource, 1f, false, HornSource.volume);
    }

    private string soundSqueal = "Sounds/Game/SndGame_armor_truck_tire_squeal";
    private string soundDie = "Sounds/Game/SndGame_bear_truck_die";
    private string soundHorn = "Sounds/Game/SndGame_armor_truck_horn";
    private string soundExplode = "Sounds/Game/SndGame_armor_truck_explode";
    
    // Disables any Coroutines and resets it's position when it's killed.
    private void Deactivate()
    {
        // `Deactivate` is shared by the escape, kill and reset paths. It hides everything, undoes
        // the collider and tag changes, and re-parents the vehicle to its initial local pose under
        // the truck. It also clears the scorch textures and particles and hides the boss health
        // bar.
        SetActive(false);
        myRigidbody.detectCollisions = false;

        if (audio) {
            audio.Stop();
        }

        StopCoroutine("DoHover");

        foreach (Collider myCol in myColliders) {
            myCol.enabled = false;
        }

        myCollider.enabled = false;
        // Undoes the "EnemyVehicle" tag that `DoExplosion` sets after a kill.
        truckMain.tag = "CoinGoblin";
        
        // Reset position
        myTransform.parent = Truck.instance.transform;
        myTransform.localPosition = initPos;
        myTransform.localRotation = initRot;
        coinParticles.Deactivate();

        // Remove the lightmap from the truck
        if (truckMaterial != null)
            truckMaterial.SetTexture("_LightmapTex", null);
        foreach (Material mat in bearMaterials)
            mat.SetTexture("_LightmapTex", null);

        DeactivateDamageParticles();

        foreach(ParticleHelper part in DirtParticles)
            part.Deactivate();

        isActive = false;

        Hud.instance.ToggleBossBearHealthBar(false);
    }

	private float targetRot = 90f;
	/// <summary>
	/// `targetRot` is the yaw that `AdjustZPosition` eases toward; 90 is straight down +x, and
	/// `SwerveRoutine` tilts it to 80 or 100.
	/// </summary>
	private void LateUpdate()
	{
		// Runs in `LateUpdate` so the x pinning while hovering uses the truck position after it
		// has moved this frame.
		if (isActive && !isDead) {
            // Just make sure he's turned correctly
            if (!(myTransform.position.z > -(startTurnToTruckAt + startTurnAtOffset) && myTransform.position.z < startTurnToTruckAt + startTurnAtOffset)) {
                if (!isDoneHovering) {
                    swerveOffset = 0;
                    AdjustZPosition();
                    return;
                }
            }                      

            // Once this is complete, we know we've looped twice.
            if (myTransform.position.x < firstTargetPoint.x + Truck.instance.transform.position.x && !doneA) {
                nextTarget = firstTargetPoint + Truck.instance.transform.position + spawnOffset;
                swerveOffset = nextTarget.z;
            } else if (myTransform.position.x < besideTruckTargetPoint.x + Truck.instance.transform.position.x && !isDoneHovering && !doneB) {
                doneA = true;
                nextTarget = besideTruckTargetPoint + Truck.instance.transform.position + spawnOffset;
                if (!isHovering) {
                    hoverXOffset = Truck.instance.transform.position.x - myTransform.position.x;
                    isHovering = true;

                    StartCoroutine("DoHover");
                }
                myTransform.position = new Vector3( Truck.instance.transform.position.x - hoverXOffset, myTransform.position.y, myTransform.position.z );
            } else if (myTransform.position.x < pastTruckTargetPoint.x + Truck.instance.transform.position.x && !doneC) {
                if (!doneB) DoExit();
                doneB = true;
                nextTarget = pastTruckTargetPoint + Truck.instance.transform.position + spawnOffset;
            } else if (myTransform.position.x >= pastTruckTargetPoint.x + Truck.instance.transform.position.x) {
                doneC = true;
                Deactivate();
                StatsTracking.logEvent("CoinGoblin", "Killed", "No");
            }

            // too close to truck, cant take damage anymore
            var truckEndPos = Truck.instance.transform.position;
            var myPos = transform.position;
            // This is a squared distance: under 16 means within 4 units of the truck, where the
            // black smoke is switched off. `AdvanceInWorld` also takes the squared value.
            float distMe2Truck = Vector3.SqrMagnitude(truckEndPos - myPos);
            if(distMe2Truck < 16) {
                DeactivateDamageParticles();
            }

            if (!isHovering) AdvanceInWorld(distMe2Truck);
            AdjustZPosition();

            // The same offset array is passed on every frame while the vehicle is active.
            CollabDiffusion.instance.UpdatePursuingAgent(this.gameObject, blockOffsetSquares);
        }
    }

    /// <summary>
    /// A hook called once when the vehicle leaves the hover and starts to exit; it is empty here.
    /// </summary>
    public virtual void DoExit()
    {
        
    }

    public void SetSwerve(float val)
    {
        swerveOffset = val;
    }

    /// <summary>
    /// The first loop polls every 0.2 s while `EnemyManager` pauses movement, then waits that total
    /// again. A pause of 0.5 s takes three polls (0.6 s) and another 0.6 s. The hover time depends
    /// on which static instance is active, and nothing waits if neither matches. Afterwards it
    /// picks a lane, resets the yaw and releases the vehicle.
    /// </summary>
    private IEnumerator DoHover()
    {
        // Wait for extra time if the popup is active when he's supposed to hover
        float timePopupWasUp = 0f;
        while (EnemyManager.instance.pauseBearMovement) {
            yield return new WaitForSeconds(0.2f);
            timePopupWasUp += 0.2f;
        }
        yield return new WaitForSeconds(timePopupWasUp);
		if (activeInstance == truckInstance) {

			yield return new WaitForSeconds ((float)GameParameters.rhinoHoverTime);
		} else if (activeInstance == bossInstance) {
			yield return new WaitForSeconds((float)GameParameters.bossHoverTime);
		}
        // Wait for extra time if the popup is active after he's hovered
        timePopupWasUp = 0f;        
        while (EnemyManager.instance.pauseBearMovement) {
            yield return new WaitForSeconds(0.2f);
            timePopupWasUp += 0.2f;
        }
        yield return new WaitForSeconds(timePopupWasUp);

		// A vehicle left of 0.2 takes the z = -3.5 lane and one right of it takes +3.5. Only a z
		// of exactly 0.2 is decided at random.
		if (myTransform.position.z < 0.2f) {
			swerveOffset = besideTruckTargetPoint1.z;
		} else if (myTransform.position.z > 0.2f) {
			swerveOffset = besideTruckTargetPoint2.z;
		} else if (UnityEngine.Random.value < 0.5f) {
			swerveOffset = besideTruckTargetPoint1.z;
		} else {
			swerveOffset = besideTruckTargetPoint2.z;

		}

        isHovering = false;
        isDoneHovering = true;
        targetRot = 90f;
    }
    
    /// <summary>
    /// The vehicle covers `Time.deltaTime` × `swerveSpeed` of the remaining gap each frame. At 60
    /// fps and the default 2.5, that is about 4% a frame, so it approaches the target smoothly
    /// without overshooting.
    /// </summary>
    private void AdjustZPosition(float swerveSpeed = 2.5f)
    {
        Vector3 currPos = myTransform.position;
        currPos.z = Mathf.Lerp(myTransform.position.z, swerveOffset, Time.deltaTime * swerveSpeed);
        myTransform.position = currPos;


        // The yaw eases at twice the sideways rate so the nose leads the slide; target values stay
        // between 80 and 100 degrees.
        Quaternion rot = myTransform.rotation;
        Vector3 rotEu = rot.eulerAngles;
        rotEu.y = Mathf.Lerp(rotEu.y, targetRot, Time.deltaTime * swerveSpeed * 2f);
        rot.eulerAngles = rotEu;
        myTransform.rotation = rot;
    }

    /// <summary>
    /// `dist` is the squared distance to the truck. Beyond 100 (10 units) it moves at `speed`.
    /// Between 50 and 100 the factor rises from 1.0 to 1.5, so a value of 75 gives 1.25. Closer
    /// than that it always moves at 1.5 times `speed`.
    /// </summary>
    private void AdvanceInWorld(float dist)
    {
        Vector3 forward = myTransform.forward;
        // The forward vector is flattened so any pitch from the turn tween cannot move the vehicle
        // vertically.
        forward.y = 0f;

        if (dist > 100f) {
            myTransform.position += forward * speed * Time.deltaTime;
        } else if (dist > 50f) {
            myTransform.position += forward * speed * Time.deltaTime * (1f + (0.5f - (dist - 50f) / 100f));
        } else {
            myTransform.position += forward * speed * Time.deltaTime * 1.5f;
        }
    }

    protected virtual void DoSwerve()
    {
        if (!isHovering) {
            return; // we're adjusting already!
        }

        StartCoroutine("SwerveRoutine");
    }

    /// <summary>
    /// From the centre line (offset 0) it makes a small 20% step one way, then a full
    /// `swerveAmount` step the other way. With `swerveAmount` at 2.6 going right, that is +0.52
    /// then -2.6. From a lane it overshoots outward by 20% and returns to 0, so -3.5 becomes -4.2
    /// then 0. Each step comes 0.3 s after the last, with the yaw tilted to match.
    /// </summary>
    IEnumerator SwerveRoutine()
    {
        float swerveOffset1 = 0;
        float swerveOffset2 = 0;
        float targetRot1 = 90;
        float targetRot2 = 0;

        if (swerveOffset == 0) {
            bool swerveRight = UnityEngine.Random.value < 0.5f;            
            swerveOffset1 = swerveRight ? swerveAmount * .2f : swerveAmount * -.2f;
            swerveOffset2 = swerveRight ? -swerveAmount : swerveAmount;
            if (swerveRight) {
                targetRot1 = 80;
                targetRot2 = 100;
            } else {
                targetRot1 = 100;
                targetRot2 = 80;
            }
        }
        else if (swerveOffset != 0) {
            swerveOffset1 = swerveOffset * 1.2f;
            swerveOffset2 = 0;            	
            if (swerveOffset > 0) {
                targetRot1 = 80;
                targetRot2 = 100;
            } else {
                targetRot1 = 100;
                targetRot2 = 80;
            }
        }
        yield return new WaitForSeconds(.3f);

        // The routine stops if hovering ended during the wait, so the lane `DoHover` chose is not
        // overwritten.
        if (!isHovering) {
            yield break;
        }
        swerveOffset = swerveOffset1;
        targetRot = targetRot1;

        yield return new WaitForSeconds(.3f);

        if (!isHovering) {
            yield break;
        }

        swerveOffset = swerveOffset2;
        targetRot = targetRot2;

        yield return new WaitForSeconds(.3f);

        targetRot = 90; 
    }

    // Called by the grenades themselves in their script for non-exploding Grenades
    // "Grenade" class handles firing these messages from the boosts, which are children
    // and muliply damage if the "collider" is hit with it.
    public void EnemyHitByNonExploding(Grenade.NonExplosionInfo nonExplodeInfo)
    {
        // Unwraps the info and hands its grenade to the overload below.
        EnemyHitByNonExploding(nonExplodeInfo.grenade);
    }
    public void EnemyHitByNonExploding(Grenade g)
    {
        // The same grenade is ignored for one second after it hits, and hits on a dead vehicle are
        // ignored. The damage is `defaultPowerFactor` truncated to an int, never a forced crit.
        if (!isDead && lastGrenade != g) {
            lastHitWith = g.weaponType;
            Hit((int)g.defaultPowerFactor, false);

            lastGrenade = g;
            StartCoroutine(ClearLastGrenade());
        }
    }

    /// <summary>
    /// Clears the grenade one second later.
    /// </summary>
    IEnumerator ClearLastGrenade()
    {
        yield return new WaitForSeconds(1f);
        lastGrenade = null;
    }
    
    /// <summary>
    /// The id is cleared only if no other explosion has hit since, so a later explosion's id
    /// survives. After the 3 s the same nuke can deal damage again.
    /// </summary>
    IEnumerator ResetNukeExplosionID(int nukeID)
    {
        yield return new WaitForSeconds(3f);
        if (lastExplosionId == nukeID) {
            lastExplosionId = -1;
        }
    }

    public void ApplyDamageFromExplosion(Grenade.ExplosionInfo explosionInfo)
    {
        // Explosions are ignored while the vehicle is inactive or dead, and the same explosion id
        // never damages twice in a row.
        if(!isActive || isDead || explosionInfo.explosionId == lastExplosionId) return;
        
        lastExplosionId = explosionInfo.explosionId;

         // Both nuke types deal full power as a forced crit and are both reported as `Nuke`.
         if(explosionInfo.grenadeType == GrenadeManager.GrenadeType.Nuke) {
            // Deal full damage from a nuke
            lastHitWith = GrenadeManager.GrenadeType.Nuke;
            StartCoroutine(ResetNukeExplosionID(explosionInfo.explosionId));
            Hit((int)explosionInfo.power, true);

        } else if(explosionInfo.grenadeType == GrenadeManager.GrenadeType.BossNuke) {
            // Deal full damage from a nuke
            lastHitWith = GrenadeManager.GrenadeType.Nuke;
            StartCoroutine(ResetNukeExplosionID(explosionInfo.explosionId));
            Hit((int)explosionInfo.power, true);
        } else {
             
             // The explosion point is taken at the vehicle's own height, so only the horizontal
             // offset counts.
             Vector3 dir = new Vector3( explosionInfo.x, myTransform.position.y, explosionInfo.z );
             Vector3 pos = dir - myTransform.position;
             
             // `SqrDistance` measures to the nearest point of the collider bounds, and it is 0
             // when the point is inside them.
             float dist = this.collider.bounds.SqrDistance(dir);
             // The squared distance is divided by the squared radius. For example, 2 units from
             // the bounds with a radius of 5 gives 4 / 25 = 0.16.
             float radiusPercentProximity = dist / Mathf.Pow(explosionInfo.radius, 2f);
                 
             // The thresholds are checked in order and the first match sets the damage fraction.
             // Beyond the last threshold nothing happens, though the explosion id is still
             // recorded.
             if (radiusPercentProximity <= explosionInfo.radiusPercentExplode) {
                 lastHitWith = explosionInfo.grenadeType;
                 Hit((int)(explosionInfo.power * GameParameters.percentDmgExplode));
             } else if (radiusPercentProximity <= explosionInfo.radiusPercentSwerveDie) {
                 lastHitWith = explosionInfo.grenadeType;
                 Hit((int)(explosionInfo.power * GameParameters.percentDmgChar));
             } else if (radiusPercentProximity <= explosionInfo.radiusPercentCharLive) {
                 lastHitWith = explosionInfo.grenadeType;
                 Hit((int)(explosionInfo.power * GameParameters.percentDmgSwerve));
             }
         }
    }

    /// <summary>
    /// Napalm also deals an immediate hit at the Molotov explosion power, or 10 if `GrenadeManager`
    /// returns no info. Every call then refreshes the burn time. Only the first call starts the
    /// burn coroutine, so a running burn keeps its original DPS while later calls extend it.
    /// </summary>
    public void OnNapalm(BurnNearObjects.BurnData burnData)
    {
        if(burnData.isNapalm)
            lastHitWith = GrenadeManager.GrenadeType.Molotov;
        else lastHitWith = GrenadeManager.GrenadeType.FlameBale;
        
        // Do damage per explosion (unless the guy is already dead)
        if(burnData.isNapalm && hitPoints > 0) {
            float hitDamage = 10f;
            var t = GrenadeManager.GrenadeType.Molotov;
            Grenade.ExplosionInfo eInfo = GrenadeManager.instance.GetExplosionInfoForType(t);
            if(eInfo!=null)
                hitDamage = eInfo.power;
            Hit((int)hitDamage);
        }
        
        // Burn the guy over time....
        var dps = burnData.DPS;
        // Writing `burnTime` here resets the remaining time of a burn that is already running.
        burnTime = burnData.BurnTime;

        if(!isBurning)
            StartCoroutine("FireDamageOverTime", burnData);

        isBeingBurnedByNapalm = burnData.isNapalm;
    }

    /// <summary>
    /// Damage is gathered each physics step and applied once its integer part passes 5. For
    /// example, DPS 50 with a 0.02 s fixed step adds 1 per step, so 6 points come off every sixth
    /// step. It subtracts directly instead of calling `Hit`, so burns never trigger a swerve and
    /// are not blocked by the boss jump check.
    /// </summary>
    public IEnumerator FireDamageOverTime(BurnNearObjects.BurnData burnData)
    {
        if(hitPoints <= 0) yield break;
        
        burnTime = burnData.BurnTime;
        var dps = burnData.DPS;

        isBurning = true;
         
        float cumulativeDmg = 0f;
        // The loop ends when the time runs out, the vehicle dies or is deactivated, or its hit
        // points reach zero; `isBurning` is then cleared.
        while(burnTime > 0) {
            // Do damage over time for the remaining duration.....
            burnTime -= Time.fixedDeltaTime;
            cumulativeDmg += dps* Time.fixedDeltaTime;
            if((int)cumulativeDmg > 5) {
                if(isBeingBurnedByNapalm)
                    lastHitWith = GrenadeManager.GrenadeType.Molotov;
                else lastHitWith = GrenadeManager.GrenadeType.Molotov;
                
                if(isDead || !isActive) break;
                hitPoints -= (int)cumulativeDmg;
                cumulativeDmg = 0f;
                CheckHitPoints((int)cumulativeDmg, false);

                if(activeInstance == bossInstance){
                    bossInstance.UpdateHealthUI();
                }

                if(hitPoints <= 0) break;
            }
            

            yield return new WaitForFixedUpdate();
        }
        isBurning = false;
    }

    /// <summary>
    /// Every hit is ignored while the boss is active and jumping, even on the regular vehicle. A
    /// hit during a hover also starts a swerve.
    /// </summary>
    protected virtual void Hit(int dmg, bool forceCrit = false)
    {
        if(bossInstance.isActive && ((BossBear)bossInstance).isJumping) return;

        DoSwerve();

        hitPoints -= dmg;
        CheckHitPoints(dmg, forceCrit);
    }

    /// <summary>
    /// A hook run after every damage check, and by the burn for the boss; it is empty here.
    /// </summary>
    protected virtual void UpdateHealthUI()
    {

    }

    /// <summary>
    /// On a kill, `CheckHitPoints` pays coins and shows a crit popup when the payout equals the
    /// dice's last outcome; a forced crit always does. It also broadcasts the mission messages,
    /// spawns an explosion, disables colliders and starts `DoExplosion`. Otherwise it drops a few
    /// coins and shows the damage state.
    /// </summary>
    protected void CheckHitPoints(int dmg, bool forceCrit)
    {
		if (hitPoints <= 0) {
			// Score a bunch of points and coins for killing a rhino
			
			int coins = GameParameters.GetCoinsOnRhinoExplode();
            
            int critPayout = DiceRollExtensions.GetLastOutcome(GameParameters.coinsOnRhinoExplodeRoll);
            if(forceCrit) coins = critPayout;

            // Show critical if we get lucky
            if(coins == critPayout) {
                // show critical!
                Vector3 vec = coinSpawn.position + new Vector3(0f, 0.5f, 0f);
                Hud.instance.ShowCriticalPopup(vec);
            }

            CoinManager.instance.DropCoinHelper(coinSpawn.position, coins, CoinManager.DropStyle.Particles, 1.0f, HornSource, 1.1f);

            #region Score Stuff
            if(activeInstance == truckInstance)
                MissionManager.Singleton.BroadcastMessage("OnDestroyed", DestroyedMission.EnemyType.Rhino, SendMessageOptions.DontRequireReceiver);
			else if(activeInstance == bossInstance)
				MissionManager.Singleton.BroadcastMessage("OnDestroyed", DestroyedMission.EnemyType.Boss, SendMessageOptions.DontRequireReceiver);
            
            StartCoroutine(SendBearKilledMessages());

            GameController.instance.CheckCombo(gameObject);

            StatsTracking.logEvent("CoinGoblin", "Killed", "Yes");
            #endregion

            // `isDead` is set before the explosion below, so the blast at the vehicle's own
            // position is ignored by `ApplyDamageFromExplosion`.
            isDead = true;

            // Spawn an explosion
            ExplosionManager.instance.ExplodeOne(myTransform.position, GrenadeManager.GrenadeType.Cluster.ToString(), 1.5f, 0f);

			foreach (Collider myCol in myColliders) {
				myCol.enabled = false;
			}

            foreach(ParticleHelper part in DirtParticles)
                part.Deactivate();

			myCollider.enabled = false;
			StartCoroutine( DoExplosion() );

            // Removes the vehicle from the pursuer set that `LateUpdate` updates every frame.
            CollabDiffusion.instance.RemovePursuingAgent(this.gameObject);
        } else {
            
            if(truckInstance.isActive) {
                // For the regular vehicle, the coins are the damage times the ratio, truncated and
                // clamped to 1–5. With a ratio of 0.1, 40 damage gives 4 coins, while 2 damage
                // gives 0, which is raised to 1.
                CoinManager.instance.DropCoinHelper(coinSpawn.position, Mathf.Clamp((int)(dmg * (float)GameParameters.coinsPerRhinoDmgRatio), 1, 5), CoinManager.DropStyle.Phys, 1.0f, null, 0.4f);
            }
            else if(bossInstance.isActive) {
                // The boss drops a dice roll of coins instead, whatever the damage.
                int coins = GameParameters.bossBearCoinRoll.Roll();

                CoinManager.instance.DropCoinHelper(coinSpawn.position, coins, CoinManager.DropStyle.Phys, 1.0f, null, 0.4f);
            }

            // Show damage on the vehicle
            if (hitPoints < startHitPoints * .25f) {
                // Below half health the scorch textures go on and smoke starts. The quarter-health
                // branch above applies the same effects.
                if (truckMaterial != null)
                    truckMaterial.SetTexture("_LightmapTex", scorchVehicle);
                foreach (Material mat in bearMaterials)
                    mat.SetTexture("_LightmapTex", scorchBear);
                PlayDamageParticles();
            } else if (hitPoints < startHitPoints * .5f) {
                if (truckMaterial != null)
                    truckMaterial.SetTexture("_LightmapTex", scorchVehicle);
                foreach (Material mat in bearMaterials)
                    mat.SetTexture("_LightmapTex", scorchBear);
                PlayDamageParticles();
            }

            // lose some pieces!
            if (currFallOffPieces != null && currFallOffPieces.Count > 0 && hitPoints < startHitPoints * ((float)currFallOffPieces.Count/(float)fallOffPieces.Length)) {
                // A piece drops when health falls below the start value times the share of pieces
                // still attached, and at most one drops per hit. For example, with 4 pieces and
                // 100 HP, the first hit drops one, the next drops when HP falls below 75, then
                // below 50, then below 25.
                Transform piece = currFallOffPieces[UnityEngine.Random.Range(0, currFallOffPieces.Count)];
                currFallOffPieces.Remove(piece);
                piece.parent = null;
                piece.rigidbody.isKinematic = false;
                piece.collider.enabled = true;
                // Each piece gets a push along +x of 500–700 and upward of 400–700, with a small
                // random sideways push.
                Vector3 rand = new Vector3(UnityEngine.Random.Range(500f, 700f), UnityEngine.Random.Range(400f, 700f), UnityEngine.Random.Range(-100f, 100f));
                piece.rigidbody.AddForce(rand);
                StartCoroutine(AddTorque(piece.rigidbody));
                
                // A loose teddy counts as a destroyed bear right away and lowers the count that is
                // broadcast again on the kill.
                if(piece.name.Contains("teddy")) {
                    SoundManager.instance.PlaySoundFromResources(BearEjectSound, PiecesAudioSource, false, 1f, true);

                    MissionManager.Singleton.BroadcastMessage("OnDestroyed", DestroyedMission.EnemyType.Bear, SendMessageOptions.DontRequireReceiver);
                    MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", lastHitWith, SendMessageOptions.DontRequireReceiver);
                    numExtraBears--;
                } else {
                    SoundManager.instance.PlaySoundFromResources(TruckDamageSounds, PiecesAudioSource, false, 1f, true);
                }
            }

            PlayDamageSounds();
        }

        UpdateHealthUI();
    }

    IEnumerator AddTorque(Rigidbody rb)
    {
        if(rb == null) yield break;
        // The torque is applied a frame after the force, once the piece has left the parent and
        // become non-kinematic.
        yield return new WaitForEndOfFrame();
        Vector3 trq = new Vector3(GetRand(20.0f), GetRand(22.0f), GetRand(22.0f));
        rb.AddTorque(trq);
    }
 
    /// <summary>
    /// Never returns a value inside (-8, 8). With a max of 20, the result lies in [-28, -8) or [8,
    /// 28], so every piece spins noticeably.
    /// </summary>
    private float GetRand(float max){
        float r = UnityEngine.Random.Range(-max,max);
        return (r < 0f)? (r-8f) : (r+8f);
    }

    public virtual void PlayDamageSounds()
    {
        SoundManager.instance.PlaySoundFromResources(RhinoDamageSounds, true, 1f, true);
    }

    public virtual void PlayDamageParticles()
    {
        blackSmoke.ActivateAndPlay(null, 10);
    }

    public virtual void DeactivateDamageParticles()
    {
       
        if (blackSmoke) {
            blackSmoke.Deactivate();
        }
    }

    /// <summary>
    /// Each rider plays its damage clip and returns to its own idle 0.1 s after the clip's
    /// duration.
    /// </summary>
    public virtual void PlayDamageAnim()
    {
        StartCoroutine(Anim1Then2(driverAnimation, anim_damage, anim_driver, 0.1f));
        StartCoroutine(Anim1Then2(riderAnimation, anim_damage, anim_rider, 0.1f));
        StartCoroutine(Anim1Then2(topRiderAnimation, anim_damage, anim_topRider, 0.1f));
    }

    IEnumerator Anim1Then2(Animation anim, string animToPlay, string animAfter, float waitBeforeIdle = .7f){
		// `PlayAnimation`'s return value is used as the clip's duration for the wait.
		yield return new WaitForSeconds (AnimUtil.PlayAnimation (anim, animToPlay, true, 1f)+waitBeforeIdle);
        AnimUtil.PlayAnimation(anim, animAfter, true, 1f);
    }

    /// <summary>
    /// Also awards the kill score, so an override that skips the base method skips the points too.
    /// </summary>
    protected virtual void PlayDeathAnimations()
    {
        AnimUtil.PlayAnimation(driverAnimation, anim_death, true, 1f);
        AnimUtil.PlayAnimation(riderAnimation, anim_death, true, 1f);
        AnimUtil.PlayAnimation(topRiderAnimation, anim_death, true, 1f);

        GameController.instance.ScorePoints((int)GameParameters.truckPoints);
    }

    /// <summary>
    /// Each death sound plays through its own source at that source's volume.
    /// </summary>
    protected virtual void PlayDeathSounds()
    {
        SoundManager.instance.PlaySoundFromResources(soundExplode, ExplodeSource, false, ExplodeSource.volume);
        SoundManager.instance.PlaySoundFromResources(soundDie, RhinoDeathSource, false, RhinoDeathSource.volume);
    }



    /// <summary>
    /// Runs after `CheckHitPoints` has disabled the colliders. It hides the shadow, plays the death
    /// animations and sounds, and explodes the rider models. A regular vehicle also blows its truck
    /// model apart and drops out of view. The coroutine then waits out the cleanup time and calls
    /// `Deactivate`.
    /// </summary>
    IEnumerator DoExplosion()
    {
        // Kill Shadow
        if (Shadow != null) {
            Shadow.enabled = false;
            Shadow.gameObject.SetActiveRecursively(false);

        }
        PlayDeathAnimations();

        // Play death sounds
        PlayDeathSounds();

		if (rhinoExploders != null) {
			foreach (ModelExploder rhinoExploder in rhinoExploders) rhinoExploder.Explode ();
		}

        // Without a truckExploder there is no extra cleanup wait. The
        // boss does not blow apart its truck model or sink out of view.
        float timeForCleanup = truckExploder ? truckExploder.timeBeforeCleanup : 0f;
        if(truckExploder && activeInstance != bossInstance) {
		    timeForCleanup = truckExploder.Explode();
		    // The vehicle is unparented while active, so lowering its local y by 20 drops it below
		    // the road in world space.
		    myTransform.localPosition = new Vector3(myTransform.localPosition.x, myTransform.localPosition.y - 20f, myTransform.localPosition.z);
        }

        // Wait for explosion to create a new tag so explosions don't kill him
        // continually
        yield return new WaitForSeconds(.1f);
        // `Deactivate` restores the "CoinGoblin" tag.
        truckMain.tag = "EnemyVehicle";
        
        // Wait for explosion
        yield return new WaitForSeconds(timeForCleanup);

        Deactivate();
    }

    /// <summary>
    /// Truncates the damage to an int and routes it through `Hit`, so it can trigger a swerve and
    /// is skipped while the boss is jumping.
    /// </summary>
    public void ApplyMolotovHit(float dmg)
    {
        Hit((int)dmg);
    }

    public virtual void AddDistance()
    {
    }

    /// <summary>
    /// A hook for the spawning code; it always allows spawning here.
    /// </summary>
    public virtual bool CanSpawn()
    {
        return true;
    }

    // just makes sure the sound is removed from list
    public void SafeDestroy()
    {
        // Stopping the coroutines first keeps none of them running against the destroyed object,
        // and the audio source registered in `Start` is unregistered.
        StopAllCoroutines();
        SoundManager.instance.UnRegisterSourceForPause(audio);
        GameObject.Destroy(gameObject);
    }

    private IEnumerator SendBearKilledMessages()
    {
        // The count is copied when the coroutine starts. One pair of bear broadcasts goes out per
        // frame, `numExtraBears` + 1 times, so 0 remaining still sends one pair for the driver
        // bear.
        int x = numExtraBears;
        while (x >= 0) {
            MissionManager.Singleton.BroadcastMessage("OnDestroyed", DestroyedMission.EnemyType.Bear, SendMessageOptions.DontRequireReceiver);
            MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", lastHitWith, SendMessageOptions.DontRequireReceiver);
            yield return new WaitForEndOfFrame();
            x--;
        }
    }

    
}
