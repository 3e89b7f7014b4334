/*
 * Moves the weapon selection carousel one grid item left or right from the dialog's current weapon
 * button.
 */
using UnityEngine;

public class WeaponScrollController : MonoBehaviour {

	public WeaponSelectDialog weaponSelectDialog;
	public UIGrid weaponGrid;

	void OnClick()
	{
		Debug.Log("Handle click");
	}

	/// <summary>
	/// Counts the grid items that come before the current button's object. If that object is not in
	/// the grid, the result equals the item count.
	/// </summary>
	int GetCurrentIdx()
	{
		int count = 0;
		foreach (GameObject gridItem in weaponGrid.gridItems)
		{
			if (gridItem == weaponSelectDialog.currentWeaponButton.gameObject) break;
			count++;
		}
		return count;
	}

	void LeftArrow()
	{
		int currentItemIdx = GetCurrentIdx();
		// No move when the first item is already current.
		if (currentItemIdx == 0) return;
		weaponSelectDialog.ScrollToObject(weaponGrid.gridItems[currentItemIdx - 1]);
	}

	void RightArrow()
	{
		int currentItemIdx = GetCurrentIdx();
		if (currentItemIdx == weaponGrid.gridItems.Count - 1) return;
		weaponSelectDialog.ScrollToObject(weaponGrid.gridItems[currentItemIdx + 1]);
	}
}
