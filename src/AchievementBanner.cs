/*
 * Shows a slide-in banner for a completed mission or a SessionM achievement, one banner at a time.
 * Each public entry point starts a coroutine that polls until isShowing is false, then claims the
 * banner, sets the icons and text, and plays the TweenPosition forward. WaitAndReverseTween keeps
 * the banner up, plays the tween back, then clears the button handler and releases isShowing so
 * the next waiting banner can run.
 */
using UnityEngine;
using System.Collections;

public class AchievementBanner : MonoBehaviour
{
	public UISprite icon;
	public UISprite iconBG;
	public UISprite weaponIcon;
	public UISprite weaponIconBG;
	public UILabel description;

	UIButtonMessage myButton;
	TweenPosition myTween;

	/// <summary>
	/// Lock shared by both display routines and WaitAndReverseTween; set true when a routine takes
	/// the banner, false only once the reverse tween has ended.
	/// </summary>
	bool isShowing;

	void Awake()
	{
		myTween = GetComponent<TweenPosition>();
		// Starting at the tween's from position keeps the banner off screen until the first
		// Play(true).
		transform.localPosition = myTween.from;
		isShowing = false;

		myButton = GetComponent<UIButtonMessage>();
		// An empty function name means taps do nothing until a SessionM banner names a handler.
		myButton.functionName = string.Empty;
	}

	public void MissionComplete(Mission mission)
	{
		StartCoroutine(MissionCompleteRoutine(mission));
	}

	IEnumerator MissionCompleteRoutine(Mission mission)
	{
		// A request that arrives while a banner is up waits here, checking every 0.1 seconds, so
		// it is queued rather than dropped.
		while (isShowing)
		{
			yield return new WaitForSeconds(0.1f);
		}
		isShowing = true;
		myButton.functionName = string.Empty;

		// None keeps the plain mission icon pair; any other type switches to the weapon icon pair.
		GrenadeManager.GrenadeType weaponType = CheckForWeaponMission(mission);

		if (weaponType == GrenadeManager.GrenadeType.None)
		{
				icon.enabled = true;
				iconBG.enabled = true;
				weaponIcon.enabled = false;
				weaponIconBG.enabled = false;
				
				icon.spriteName = "Missions_Icon";
				iconBG.spriteName = "Missions_Icon";
				icon.transform.localScale = Vector3.one * 90f;
				iconBG.transform.localScale = Vector3.one * 90f;
		}
		else
		{
			icon.enabled = false;
			iconBG.enabled = false;
			weaponIcon.enabled = true;
			weaponIconBG.enabled = true;
			
			weaponIconBG.transform.localScale = Vector3.one * 90f;
			weaponIcon.spriteName = GetWeaponMissionIcon(weaponType);
			weaponIcon.MakePixelPerfect();
		}
		
		description.text = mission.Description;
		
		myTween.Play(true);
		StartCoroutine(WaitAndReverseTween());
	}
	
	public void SessionMComplete(IAchievementData achievement)
	{
		StartCoroutine(SessionMCompleteRoutine(achievement));
	}

	IEnumerator SessionMCompleteRoutine(IAchievementData achievement)
	{
		while (isShowing)
		{
			yield return new WaitForSeconds(0.1f);
		}
		isShowing = true;
		
		icon.enabled = true;
		iconBG.enabled = true;
		weaponIcon.enabled = false;
		weaponIconBG.enabled = false;
		
		// Only this kind of banner gives the button a method to call, so only SessionM banners
		// react to taps.
		myButton.functionName = "SessionMButton";
		iconBG.spriteName = "Blue_Square_Button";
		icon.spriteName = "Session_M";
		
		iconBG.transform.localScale = Vector3.one * 90f;
		icon.MakePixelPerfect();
		
		description.text = achievement.GetName();
		myTween.Play(true);
		StartCoroutine(WaitAndReverseTween());
	}
	
	void DoneTween()
	{
	}
	
	IEnumerator WaitAndReverseTween()
	{
		// The wait covers the slide in plus 2.5 seconds on screen; e.g. a 0.5 s tween gives 3.0 s,
		// then 0.5 s out, so isShowing clears after 3.5 s.
		yield return new WaitForSeconds(myTween.duration + 2.5f);
		myTween.Play(false);
		yield return new WaitForSeconds(myTween.duration);
		myButton.functionName = string.Empty;
		isShowing = false;
	}
	
	void SessionMButton()
	{
		if (SessionMHandler.Instance != null && SessionMHandler.SessionMActive)
		{
			// Only when the handler exists and SessionM is active, sound, unused assets and
			// garbage are cleared before the portal opens.
			SoundManager.instance.ExplicitUnload();
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			SessionMHandler.Instance.ShowPortal();
		}
	}


	/**
	 * Various helper functions for Weapon based side widget stuff
	 */
	GrenadeManager.GrenadeType CheckForWeaponMission(Mission mission)
	{
		// The checks are not chained with else, so a later matching type would overwrite an
		// earlier one; a mission matching none returns None.
		GrenadeManager.GrenadeType weaponType = GrenadeManager.GrenadeType.None;
		if (mission is DestroyedWithMission)
		{
			weaponType = (mission as DestroyedWithMission).Target;
		}
		
		if (mission is ItemUsedMission)
		{
			weaponType = (mission as ItemUsedMission).Target;
		}
		
		if (mission is ItemBoughtMission)
		{
			// Bought-item missions hold a consumable type, so it is mapped to a grenade type
			// first.
			weaponType = GrenadeManager.ConsumableToGrenade( (mission as ItemBoughtMission).Target );
		}
		
		if (mission is RepairedMission)
		{
			weaponType = GrenadeManager.GrenadeType.RepairKit;
		}
		
		return weaponType;
	}
	
	string GetWeaponMissionIcon(GrenadeManager.GrenadeType type)
	{
		string icon = GrenadeManager.IconFor(type);
		// Repair kits use a fixed sprite name instead of the one from IconFor.
		if (type == GrenadeManager.GrenadeType.RepairKit)
		{
			icon = "RepairIcon";
		}
		return icon;
	}
}
