using UnityEngine;
using System.Collections;

/// <summary>
/// Electric fence power-up on the truck: once armed it zaps bears that get onto the truck, a few
/// per fence. An equipped fence (GrenadeManager.EQUIPPED_FENCE_KEY) arms the next one from stock
/// when it runs out. Also does the lightning for Thor's mallet.
/// </summary>
public class ElectricFence : MonoBehaviour {

	public static ElectricFence instance;

	public int zapsPerFence = 3;
	public float zapDuration = 0.6f;
	public GameObject fenceVisuals;
	public ParticleHelper zapParticles;
	public string[] zapSounds;

	private bool isActive = false;
	private int zapsLeft = 0;

	void Awake () {
		instance = this;
		ShowFence(false);
	}

	private void ShowFence (bool show) {
		if (fenceVisuals != null) {
			fenceVisuals.SetActive(show);
		}
	}

	/// <summary>
	/// Arms a fence, spending one from stock. Returns false when there is none; an armed fence
	/// stays armed and returns true.
	/// </summary>
	public bool Activate () {
		if (isActive) {
			return true;
		}
		if (InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.ElecFence) <= 0) {
			return false;
		}
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.ElecFence, -1, InventoryManager.TransactionType.Spent);
		isActive = true;
		zapsLeft = zapsPerFence;
		ShowFence(true);
		return true;
	}

	public bool IsActive () {
		return isActive;
	}

	public static void Reset () {
		if (instance != null) {
			instance.StopAllCoroutines();
			instance.isActive = false;
			instance.zapsLeft = 0;
			instance.ShowFence(false);
		}
	}

	void Update () {
		if (!isActive || EnemyManager.instance == null || EnemyManager.instance.pauseBearMovement) {
			return;
		}
		ZapIfOnTruck(EnemyManager.instance.leftBear);
		ZapIfOnTruck(EnemyManager.instance.rightBear);
		ZapIfOnTruck(EnemyManager.instance.centerBear);
	}

	private void ZapIfOnTruck (Enemy enemy) {
		if (!isActive || enemy == null || !enemy.reachedTruck || enemy.isDying || enemy.isZapped) {
			return;
		}
		StartCoroutine(ZapToDeath(enemy, GrenadeManager.GrenadeType.ElecFence));
		MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", GrenadeManager.GrenadeType.ElecFence, SendMessageOptions.DontRequireReceiver);

		zapsLeft--;
		if (zapsLeft <= 0) {
			isActive = false;
			ShowFence(false);
			// An equipped fence carries on with the next one from stock, if any.
			if (KeychainPrefs.GetInt(GrenadeManager.instance.EQUIPPED_FENCE_KEY, 0) == 1 && !Activate()) {
				KeychainPrefs.SetInt(GrenadeManager.instance.EQUIPPED_FENCE_KEY, 0);
			}
			PowerupActive.Refresh();
		}
	}

	/// <summary>
	/// Lightning from Thor's mallet: the bear is zapped and thrown off the truck.
	/// </summary>
	public void ThorZapBear (Enemy enemy) {
		if (enemy == null || enemy.isDying) {
			return;
		}
		StartCoroutine(ZapToDeath(enemy, GrenadeManager.GrenadeType.Mallet));
	}

	/// <summary>
	/// A zapped bear stops attacking, shakes for zapDuration, then dies blown off the truck.
	/// </summary>
	private IEnumerator ZapToDeath (Enemy enemy, GrenadeManager.GrenadeType type) {
		enemy.isZapped = true;
		if (zapParticles != null) {
			zapParticles.transform.position = enemy.transform.position;
			zapParticles.ActivateAndPlay(null, 10);
		}
		SoundManager.instance.PlaySoundFromResources(zapSounds, true);
		if (Truck.instance != null) {
			Truck.instance.QuickShake(0.3f);
		}
		enemy.StartFlail();

		yield return new WaitForSeconds(zapDuration);

		if (!enemy.isDying) {
			enemy.isZappedToDeath = true;
			CoinManager.instance.DropCoinHelper(enemy.coinSpawn.position, GameParameters.GetCoinsOnEnemy(), CoinManager.DropStyle.Phys);
			enemy.PlayDeathSequence(type, false, false);
		}
	}
}
