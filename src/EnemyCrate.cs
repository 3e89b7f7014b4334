using UnityEngine;
using System.Collections;

/// <summary>
/// Weapon crate carried on a crate bear's vehicle (on the same object as the crate's EnemyPart).
/// Blowing it up rolls its contents and hands them to the player through the HUD's crate popup.
/// </summary>
public class EnemyCrate : MonoBehaviour {

	[HideInInspector]
	public bool crateAlreadyExploded = false;
	[HideInInspector]
	public int bouncesSoFar = 0;

	public int maxBounceSounds = 3;
	public string[] bounceSounds;

	private bool weaponGiven = false;
	private EnemyPart myPart;

	void Awake () {
		myPart = GetComponent<EnemyPart>();
	}

	/// <summary>
	/// Blows the crate up after delay seconds; only the first call per spawn counts.
	/// </summary>
	public void BlowUpCrateDelayed (float delay) {
		if (crateAlreadyExploded) {
			return;
		}
		crateAlreadyExploded = true;
		weaponGiven = false;
		StartCoroutine(BlowUpRoutine(delay));
	}

	private IEnumerator BlowUpRoutine (float delay) {
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		// Breaking the crate's part gives the weapon through DropWeapon.
		if (myPart != null && !myPart.alreadyExploded) {
			myPart.ApplyExplosion(Vector2.zero, false);
		}
		DropWeapon();
	}

	/// <summary>
	/// A grenade hit the crate itself.
	/// </summary>
	public void HandleDirectHit () {
		BlowUpCrateDelayed(0f);
	}

	/// <summary>
	/// Rolls the crate's contents and gives them to the player, once per crate.
	/// </summary>
	public void DropWeapon () {
		if (weaponGiven && crateAlreadyExploded) {
			return;
		}
		weaponGiven = true;
		crateAlreadyExploded = true;

		InventoryManager.ComsumableType consumable = GameParameters.crateContentRoll.Roll();
		GrenadeManager.GrenadeType weapon = GrenadeManager.ConsumableToGrenade(consumable);
		if (weapon == GrenadeManager.GrenadeType.None) {
			return;
		}

		int count = 1;
		if (GameParameters.weaponsInCrate.ContainsKey(weapon)) {
			count = (int)GameParameters.weaponsInCrate[weapon];
		}

		// Power-ups go to the right-hand toolbox, weapons to the left.
		bool isSuperWeapon = weapon == GrenadeManager.GrenadeType.Nuke
			|| weapon == GrenadeManager.GrenadeType.BossNuke
			|| weapon == GrenadeManager.GrenadeType.RepairKit
			|| weapon == GrenadeManager.GrenadeType.ElecFence
			|| weapon == GrenadeManager.GrenadeType.Mallet
			|| weapon == GrenadeManager.GrenadeType.FlameBale;

		MissionManager.Singleton.BroadcastMessage("OnDestroyed", DestroyedMission.EnemyType.Crate, SendMessageOptions.DontRequireReceiver);

		Enemy carrier = FindCarrier();
		if (carrier != null) {
			carrier.LostCrate();
		}

		Hud.instance.SetCrateSprite(weapon, isSuperWeapon, transform.position, count, consumable);
	}

	private Enemy FindCarrier () {
		for (Transform t = transform; t != null; t = t.parent) {
			Enemy e = t.GetComponent<Enemy>();
			if (e != null) return e;
		}
		EnemyPart part = myPart != null ? myPart : GetComponent<EnemyPart>();
		return part != null ? part.enemyObject : null;
	}

	void OnCollisionEnter (Collision collision) {
		if (!crateAlreadyExploded) {
			return;
		}
		bouncesSoFar++;
		if (bouncesSoFar <= maxBounceSounds && bounceSounds != null && bounceSounds.Length > 0) {
			SoundManager.instance.PlaySoundFromResources(bounceSounds, audio, true, 1f, true);
		}
	}
}
