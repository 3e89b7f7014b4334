/*
 * Shows a target's remaining hits on a slider that stays hidden from Awake until InitHealthBar
 * sets the total and turns the slider and its child widgets on.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour {
	public UISlider health;
	private UIWidget[] childWidgets;
	private int bulletsToKillRemaining;
	private int bulletsToKill = 10;
	
	void Awake() {
		ObjectBroker.Register(this);
		childWidgets = GetComponentsInChildren<UIWidget>();
		// An unassigned slider is looked up on this object first, then in its children.
		if(health == null) {
			health = GetComponent<UISlider>();
		}

		if (health == null)
		{
			health = GetComponentInChildren<UISlider>();
		}

		TurnOff();
	}
	
	private void TurnOn() {
		health.enabled = true;
		foreach(UIWidget curWidget in childWidgets) {
			if (curWidget) {
				curWidget.enabled = true;
			}
		}
	}
	
	private void TurnOff() {

		health.enabled = false;
		foreach (UIWidget curWidget in childWidgets) {
			if (curWidget) {
				curWidget.enabled = false;
			}
		}
	}
	
	public void InitHealthBar(int hitPoints) {
		health.sliderValue = 1;
		bulletsToKill = hitPoints;
		bulletsToKillRemaining = bulletsToKill;		
		TurnOn();
	}
	
	/// <summary>
	/// Subtracts the damage, floors the count at zero and sets the slider to the remaining
	/// fraction: with 10 hits, a 3-damage hit leaves 0.7. Returns true once nothing remains.
	/// </summary>
	public bool TakeHit(int dmg) {
		bulletsToKillRemaining -= dmg;
		
		if(bulletsToKillRemaining < 0) {
			bulletsToKillRemaining = 0;
		}
		health.sliderValue = bulletsToKillRemaining/(float)bulletsToKill;
		return (bulletsToKillRemaining <= 0)?true:false;
	}
}
