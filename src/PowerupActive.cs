using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// In-game button for one power-up (nuke, uber nuke, repair kit). Each button registers itself
/// under its consumable type in powerupButtons; it shows while there is stock and fires the
/// power-up when tapped, then cools down.
/// </summary>
public class PowerupActive : MonoBehaviour {

	public static Dictionary<InventoryManager.ComsumableType, PowerupActive> powerupButtons = new Dictionary<InventoryManager.ComsumableType, PowerupActive>();

	public InventoryManager.ComsumableType powerupType = InventoryManager.ComsumableType.Nukes;
	public UILabel countLabel;
	public CooldownProgressBar cooldownBar;
	public float cooldownPeriod = 30f;

	private float timeOfLastUse = -1f;
	private bool isShown = false;

	void Awake () {
		powerupButtons[powerupType] = this;
	}

	void OnDestroy () {
		PowerupActive registered;
		if (powerupButtons.TryGetValue(powerupType, out registered) && registered == this) {
			powerupButtons.Remove(powerupType);
		}
	}

	private int Count () {
		return InventoryManager.GetConsumableCount(powerupType);
	}

	private void Show (bool show) {
		isShown = show;
		NGUITools.SetActive(gameObject, show);
		if (show) {
			UpdateLabel();
		}
	}

	private void UpdateLabel () {
		if (countLabel != null) {
			countLabel.text = Count().ToString();
		}
	}

	private bool IsCoolingDown () {
		return timeOfLastUse > 0f && Time.time - timeOfLastUse < cooldownPeriod;
	}

	/// <summary>
	/// Updates counts; buttons whose stock ran out are hidden.
	/// </summary>
	public static void Refresh () {
		foreach (PowerupActive button in new List<PowerupActive>(powerupButtons.Values)) {
			if (button == null || !button.isShown) continue;
			if (button.Count() <= 0) {
				button.Show(false);
			} else {
				button.UpdateLabel();
			}
		}
	}

	/// <summary>
	/// Hides every button; with resetCooldowns also forgets when each was last used (new round).
	/// </summary>
	public static void Reset (bool resetCooldowns) {
		foreach (PowerupActive button in new List<PowerupActive>(powerupButtons.Values)) {
			if (button == null) continue;
			if (resetCooldowns) {
				button.timeOfLastUse = -1f;
				if (button.cooldownBar != null) {
					button.cooldownBar.timeOfLast = -1f;
				}
			}
			button.Show(false);
		}
	}

	/// <summary>
	/// Shows the button of every power-up in stock.
	/// </summary>
	public static void ActivateAvailButtons () {
		foreach (PowerupActive button in new List<PowerupActive>(powerupButtons.Values)) {
			if (button == null) continue;
			button.Show(button.Count() > 0);
		}
	}

	public static void ActivateButton (InventoryManager.ComsumableType type) {
		PowerupActive button;
		if (powerupButtons.TryGetValue(type, out button) && button != null && button.Count() > 0) {
			button.Show(true);
		}
	}

	void OnClick () {
		switch (powerupType) {
			case InventoryManager.ComsumableType.Nukes:
				UseNuke();
				break;
			case InventoryManager.ComsumableType.BossNuke:
				UseUberNuke();
				break;
			case InventoryManager.ComsumableType.RepairKits:
				UseRepair();
				break;
		}
	}

	/// <summary>
	/// Power-ups only fire during play, off cooldown and with stock; one is spent per use.
	/// </summary>
	private bool TrySpend () {
		if (Time.timeScale == 0f || Truck.instance.playingDeath || (Menu.instance != null && !Menu.instance.isInGame)) {
			return false;
		}
		if (IsCoolingDown() || Count() <= 0) {
			return false;
		}
		InventoryManager.instance.AddItemCount(powerupType, -1, InventoryManager.TransactionType.Spent);
		timeOfLastUse = Time.time;
		if (cooldownBar != null) {
			cooldownBar.timeOfLast = timeOfLastUse;
			cooldownBar.cooldownPeriod = cooldownPeriod;
		}
		return true;
	}

	private void ReportUsed (GrenadeManager.GrenadeType type) {
		ItemUsedMission.ItemUsed args = new ItemUsedMission.ItemUsed();
		args.Amount = 1;
		args.Type = type;
		MissionManager.Singleton.BroadcastMessage("OnItemUsed", args, SendMessageOptions.DontRequireReceiver);
		Refresh();
	}

	public void UseNuke () {
		if (!TrySpend()) return;
		GrenadeManager.instance.LaunchNuke(GrenadeManager.GrenadeType.Nuke);
		ReportUsed(GrenadeManager.GrenadeType.Nuke);
	}

	public void UseUberNuke () {
		if (!TrySpend()) return;
		GrenadeManager.instance.LaunchNuke(GrenadeManager.GrenadeType.BossNuke);
		ReportUsed(GrenadeManager.GrenadeType.BossNuke);
	}

	public void UseRepair () {
		if (Truck.instance.IsMaxHealth() || !TrySpend()) return;
		Truck.instance.HealToMax();
		MissionManager.Singleton.BroadcastMessage("OnRepaired", SendMessageOptions.DontRequireReceiver);
		ReportUsed(GrenadeManager.GrenadeType.RepairKit);
	}
}
