/*
 * Hands out level buttons placed over a given placeholder button. It reuses LevelDetailDisplay
 * children collected at Awake before it instantiates the prefab. GetLevellButton takes the first
 * pooled display, or a new instance when the list is empty, then copies the placeholder's parent,
 * level data and tap target onto it and refreshes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonPool : MonoBehaviour
{
	public GameObject buttonPrefab;
	
	/// <summary>
	/// Holds only displays not yet handed out; each one given out is removed here.
	/// </summary>
	private List<LevelDetailDisplay> buttonObjects = new List<LevelDetailDisplay>();
	
	private void Awake()
	{
		ObjectBroker.Register(this);
		this.buttonObjects.AddRange(base.GetComponentsInChildren<LevelDetailDisplay>());
	}
	
	public LevelDetailDisplay GetLevellButton(LevelDetailDisplay forButton)
	{
		LevelDetailDisplay levelDetailDisplay;
		if (this.buttonObjects.Count > 0)
		{
			levelDetailDisplay = this.buttonObjects[0];
			this.buttonObjects.RemoveAt(0);
			levelDetailDisplay.transform.position = forButton.transform.position;
		}
		else
		{
			GameObject buttonObject = Object.Instantiate(this.buttonPrefab, forButton.transform.position, Quaternion.identity) as GameObject;
			levelDetailDisplay = buttonObject.GetComponent<LevelDetailDisplay>();
		}
		levelDetailDisplay.transform.parent = forButton.transform.parent;
		// Setting transform.parent keeps world scale and so changes local scale, which is why
		// local scale is reset to one after reparenting.
		levelDetailDisplay.transform.localScale = Vector3.one;
		levelDetailDisplay.name = forButton.levelDetails.name;
		levelDetailDisplay.levelDetails = forButton.levelDetails;
		levelDetailDisplay.callMethodOnTap = forButton.callMethodOnTap;
		levelDetailDisplay.callTargetOnTap = forButton.callTargetOnTap;
		levelDetailDisplay.worldForCinematics = forButton.worldForCinematics;
		levelDetailDisplay.Refresh(false, false, false);
		levelDetailDisplay.InitThrob();

		return levelDetailDisplay;
	}
}
