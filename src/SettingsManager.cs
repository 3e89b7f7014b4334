/*
 * Slides a settings panel in and out by playing its position tween forward and back, and applies
 * or resets every SliderWidget under this object. Hiding routes the tween's finish callback to
 * DeactivateSettings, so the panel is switched off only after it slides out; showing clears that
 * callback so a finished show tween leaves it active. Applying hides the panel, replaces the
 * labels from the last apply with one label per slider, then saves KeychainPrefs and resets game
 * stats.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsManager : MonoBehaviour
{
	public static SettingsManager instance;
	public UIPanel settingsPanel;
	public UILabel labelPrefab;
	public TweenPosition settingsPanelTween;
	private List<UILabel> appliedLabels = new List<UILabel>();
	
	void Awake()
	{
		instance = this;
		// Starts the panel at the tween's from position, so the first forward play slides in from
		// there.
		settingsPanelTween.transform.localPosition = settingsPanelTween.from;
	}
	
	void Start()
	{
		NGUITools.SetActive(settingsPanelTween.gameObject, false);
	}
	
	public void SettingsClicked()
	{
		NGUITools.SetActive(settingsPanelTween.gameObject, true);
		settingsPanelTween.eventReceiver = null;
		settingsPanelTween.callWhenFinished = string.Empty;
		settingsPanelTween.Play(true);
	}
	
	public void HideSettings()
	{
		settingsPanelTween.eventReceiver = gameObject;
		settingsPanelTween.callWhenFinished = "DeactivateSettings";
		settingsPanelTween.Play(false);
	}
	
	public void DeactivateSettings()
	{
		NGUITools.SetActive(settingsPanelTween.gameObject, false);
	}
	
	public void ResetSettings()
	{
		foreach (SliderWidget slider in GetComponentsInChildren<SliderWidget>())
			slider.Reset();
	}
	
	public void ApplySettings()
	{
		HideSettings();
		
		float labelY = 390;
		float labelSpacing = 22;
		foreach (UILabel oldLabel in appliedLabels)
			if (oldLabel != null)
				Destroy(oldLabel.gameObject);
		appliedLabels.Clear();
		foreach (SliderWidget slider in GetComponentsInChildren<SliderWidget>())
		{
			slider.ApplyChanges();
			if (settingsPanel != null)
			{
				UILabel label = (UILabel)Instantiate(labelPrefab);
				appliedLabels.Add(label);
				label.text = slider.settingName + ": " + (slider.useFloats ? slider.currFloatValue.ToString() : slider.currIntValue.ToString());
				label.transform.parent = settingsPanel.transform;
				label.transform.localPosition = new Vector3(-40, labelY, 0);
				label.transform.localScale = new Vector3(15, 15, 15);
				// Each label sits 22 units below the previous one, for example y 390, then 368,
				// then 346.
				labelY -= labelSpacing;
			}
		}
		
		KeychainPrefs.Save();
		GameController.instance.ResetGameStats();
	}
}
