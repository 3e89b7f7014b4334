using UnityEngine;

/// <summary>
/// Draws the player's eye to a power-up button, e.g. when a crate has just added one.
/// </summary>
public class PowerupManager : MonoBehaviour {

	public static PowerupManager instance;

	public float throbDuration = 2f;
	public float throbSpeed = 4f;
	public float throbSize = 1.3f;

	void Awake () {
		instance = this;
	}

	public void Throb (InventoryManager.ComsumableType type) {
		PowerupActive button;
		if (!PowerupActive.powerupButtons.TryGetValue(type, out button) || button == null) {
			return;
		}
		ThrobbingIcon icon = button.GetComponentInChildren<ThrobbingIcon>();
		if (icon != null) {
			icon.Throb(throbDuration, throbSpeed, throbSize);
		}
	}
}
