/*
 * Shows a weapon, or a ruby find, with its description. It uses a plain unlock or details card, or
 * a four-level star chart for weapons that have upgrade levels. While the dialog is open, bear
 * movement and spawning are paused and QualitySet.SetRenderNull is in effect; the yes and no
 * handlers undo both and restore the time scale and quality. A yes choice is offered only when the
 * weapon's consumable is held, and it equips that weapon. On a level-up, the new level's stars
 * drop in one after another, and the OK button and dismissal stay locked until the animation ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponLevelDialog : Dialog 
{	
	public static WeaponLevelDialog instance;
	public UILabel level1Desc;
	public UILabel level2Desc;
	public UILabel level3Desc;
	public UILabel level4Desc;
	public UILabel subTitle;
	public UILabel tryMeLabel;
	public UISprite weaponIcon;
	
	public ParticleHelper levelUpParticles;
	public ParticleHelper levelUpParticles2;
	public SpinXTimes raysSpin1;
	public SpinXTimes raysSpin2;
	
	public bool isActive = false;
	
	public UISprite[] lvl1StarFilled;
	public UISprite[] lvl2StarsFilled;
	public UISprite[] lvl3StarsFilled;
	public UISprite[] lvl4StarsFilled;

	public UISprite lvl1Bar;
	public UISprite lvl2Bar;
	public UISprite lvl3Bar;
	public UISprite lvl4Bar;
	
	public UISprite lvl1Bar2;
	public UISprite lvl2Bar2;
	public UISprite lvl3Bar2;
	public UISprite lvl4Bar2;

	public GameObject lvl1Group;
	public GameObject lvl2Group;
	public GameObject lvl3Group;
	public GameObject lvl4Group;
	
	public GameObject fbButton;
	public GameObject fbRubyButton;
	
	private bool isOkDialog = false;

	public bool isHighRes = false;
	
	private string weaponName;
	private int newLevel;
	private GrenadeManager.GrenadeType weaponShown;
	
	public Camera mainCameraLow;
	public Camera mainCameraHigh;
	public Camera mainCameraHigh2;
	
	public Texture blitTexture;
	public Material blitMaterial;
	
	/// <summary>
	/// Colour for reached level bars; every bar is reset to gray each time the dialog opens.
	/// </summary>
	private Color myBlue = new Color(0.58f, 0.6f, 1f, 1f);
	
	/// <summary>
	/// Time scale captured on opening, reapplied at the end of ShowWeaponDialog and in
	/// DialogClosed.
	/// </summary>
	private float timeScaleOnOpen;
	
	/// <summary>
	/// How many stars the animated row has and how many have landed; StarStamped colours that row's
	/// bars when the two match.
	/// </summary>
	private int starsToAnimate;
	private int starsStamped;
	
	public Vector3 initDescriptionPos;
	
	public void PlayWeaponLevelUpSound()
	{
		SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_level_up", audio);
	}
	
	public void PlayCheckmarkStamp()
	{
		SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_check_mark", audio);
	}
	
	void Awake()
	{
		instance = this;	
		base.Awake();
		
		// Remembers the description label's layout position so each opening can either offset it
		// or restore it.
		initDescriptionPos = bodyLabel.cachedTransform.localPosition;
	}
	
	/// <summary>
	/// Clears the flag when the dialog is disabled or destroyed, so it does not stay true when
	/// DialogClosed is never reached.
	/// </summary>
	void OnDisable()
	{
		isActive = false;
	}
	
	void OnDestroy()
	{
		isActive = false;
	}

	/// <summary>
	/// Returns false and shows nothing when a non-ruby weapon has no upgrade record. For the
	/// subtitle, fromInfo takes precedence over onLevelUp, and a ruby overrides both.
	/// </summary>
	public bool ShowWeaponDialog(GrenadeManager.GrenadeType weaponType, bool onLevelUp, bool fromInfo)
	{
		// Cleared because the level-up path records no prior selection, so closing after it leaves
		// the UI selection alone.
		focusHistory = null;
		
		timeScaleOnOpen = Time.timeScale;
		
		string iconImageName = GrenadeManager.IconFor(weaponType);
		weaponIcon.spriteName = iconImageName;
		// MakePixelPerfect resizes the icon to its sprite before the multiplier is applied, so the
		// enlargement does not compound across openings.
		weaponIcon.MakePixelPerfect();
		if (weaponType == GrenadeManager.GrenadeType.Bucks)
		{
			weaponIcon.cachedTransform.localScale = weaponIcon.cachedTransform.localScale * 1.5f;
		}
		else
		{
			weaponIcon.cachedTransform.localScale = weaponIcon.cachedTransform.localScale * 1.15f;
		}

		weaponShown = weaponType;
		
		if (fromInfo)
			subTitle.text = "DETAILS";
		else if (onLevelUp)
			subTitle.text = "LEVEL UP!";
		else
			subTitle.text = "UNLOCKED!";
		
		string descriptionToUse = string.Empty;
		GrenadeUpgrade grenade = null;
		
		// A ruby has no upgrade record, so grenade stays null and the plain card path below is
		// taken.
		if (weaponType == GrenadeManager.GrenadeType.Bucks)
		{
			subTitle.text = "Ruby Found!";
			weaponName = "Ruby";
			descriptionToUse = "Rubies can be used to unlock new zones and zany weapons! They can also be used to skip missions and unlock new bears! You can request and share Rubies with your friends too!";
		}
		else
		{
			grenade = GrenadeUpgradeManager.instance.GetGrenadeUpgrade(weaponType);
			
			if (grenade == null)
			{
				return false;
			}
			
			weaponName = grenade.grenadeName;
			descriptionToUse = grenade.grenadeDescription;
		}
		
		// Bears are paused only after the lookup can no longer fail, so an early return leaves the
		// game running.
		EnemyManager.instance.pauseBearMovement = true;
		EnemyManager.instance.pauseBearSpawning = true;

		isActive = true;
		
		QualitySet.instance.SetRenderNull();
		
		bool showShare = false;
		
		tryMeLabel.text = "Try Now?";
		// Plain card: the description moves down 100 units and the level rows are hidden.
		if ( grenade == null || !grenade.hasUpgradeLevels)
		{
			bodyLabel.cachedTransform.localPosition = initDescriptionPos + new Vector3(0, -100, 0);
			
			tryMeLabel.enabled = true;
			// The YES/NO equip offer applies only to these three weapon types, and only while at
			// least one of their consumable is held; every other case gets an OK card.
			if (InventoryManager.GetConsumableCount(GrenadeManager.instance.grenadeToConsumable[weaponType]) > 0 && 
				(   weaponType == GrenadeManager.GrenadeType.FlameBale || 
					weaponType == GrenadeManager.GrenadeType.Mallet ||
					 weaponType == GrenadeManager.GrenadeType.ElecFence ) )
			{
					isOkDialog = false;
					focusHistory = UICamera.selectedObject;
					ShowYesNo(weaponName, descriptionToUse, "YES", "NO", DoYesClick, DoNoClick, true, true);
			}
			else if (InventoryManager.GetConsumableCount(GrenadeManager.instance.grenadeToConsumable[weaponType]) > 0 &&
				(	weaponType == GrenadeManager.GrenadeType.FlameBale ||
					weaponType == GrenadeManager.GrenadeType.Mallet  || 
					weaponType == GrenadeManager.GrenadeType.ElecFence ) )
			{
				tryMeLabel.text = "Arm Now?";
				
					isOkDialog = false;
					focusHistory = UICamera.selectedObject;
					ShowYesNo(weaponName, descriptionToUse, "YES", "NO", DoYesClick, DoNoClick, true, true);
			}
			else
			{
				tryMeLabel.enabled = false;
				isOkDialog = true;
				focusHistory = UICamera.selectedObject;
				ShowOk(weaponName, descriptionToUse, "OK", DoNoClick, true);
			}
			
			DisableLevelsStuff();
		}
		else
		{
			bodyLabel.cachedTransform.localPosition = initDescriptionPos;
			
			// in this case we show the upgrade info
			int newLevel = grenade.GetCurrentLevel();
			// The level passed to ShareWeaponLevelUp is the current level plus one, for example 3
			// when GetCurrentLevel returns 2.
			this.newLevel = newLevel + 1;
			GrenadeUpgrade.UpgradeInfo level1Info = grenade.GetUpgradeInfo(1);
			GrenadeUpgrade.UpgradeInfo level2Info = grenade.GetUpgradeInfo(2);
			GrenadeUpgrade.UpgradeInfo level3Info = grenade.GetUpgradeInfo(3);
			GrenadeUpgrade.UpgradeInfo level4Info = grenade.GetUpgradeInfo(4);
			
			level1Desc.text = level1Info.dialogDescription;
			level2Desc.text = level2Info.dialogDescription;
			level3Desc.text = level3Info.dialogDescription;
			level4Desc.text = level4Info.dialogDescription;
			
			lvl1Bar.color = Color.gray;
			lvl2Bar.color = Color.gray;
			lvl3Bar.color = Color.gray;
			lvl4Bar.color = Color.gray;
			
			lvl1Bar2.color = Color.gray;
			lvl2Bar2.color = Color.gray;
			lvl3Bar2.color = Color.gray;
			lvl4Bar2.color = Color.gray;
			
			// Rows below the current level fill at once, and the current level's row animates in.
			// For example, at level 2 row 1 is filled and row 2's stars drop in, while OK and
			// dismissal wait for DelayedActivateDismiss.
			if (onLevelUp)
			{
				canDismiss = false;
				tryMeLabel.enabled = false;
				isOkDialog = true;
				ShowOk(grenade.grenadeName, grenade.grenadeDescription, "YES", DoNoClick, true);
				SetOkEnabled(false);
				
				if (levelUpParticles != null)
				{
					levelUpParticles.ActivateAndPlay(null, 10);
					levelUpParticles2.ActivateAndPlay(null, 10);
					raysSpin1.doSpin = true;
					raysSpin2.doSpin = true;
					
					PlayWeaponLevelUpSound();
				}
					
				EnableStars( lvl1StarFilled, (newLevel > 1), 1);
				EnableStars( lvl2StarsFilled, (newLevel > 2), 2);
				EnableStars( lvl3StarsFilled, (newLevel > 3), 3);
				EnableStars( lvl4StarsFilled, (newLevel > 4), 4);
				
				if (newLevel == 1)
					EnableAnimateStars( lvl1StarFilled );
				else if (newLevel == 2)
					EnableAnimateStars( lvl2StarsFilled );
				else if (newLevel == 3)
					EnableAnimateStars( lvl3StarsFilled );
				else if (newLevel == 4)
					EnableAnimateStars( lvl4StarsFilled );
			
				showShare = true;
			}
			else
			{
				// Without a level-up, every row up to and including the current level is filled
				// immediately.
				EnableStars( lvl1StarFilled, (newLevel >= 1), 1);
				EnableStars( lvl2StarsFilled, (newLevel >= 2), 2);
				EnableStars( lvl3StarsFilled, (newLevel >= 3), 3);
				EnableStars( lvl4StarsFilled, (newLevel >= 4), 4);

				// The mapping is checked first, so a weapon with no consumable entry falls through
				// to the OK card.
				if (GrenadeManager.instance.grenadeToConsumable.ContainsKey(weaponType) && InventoryManager.GetConsumableCount(GrenadeManager.instance.grenadeToConsumable[weaponType]) > 0)
				{
					tryMeLabel.enabled = true;
					isOkDialog = false;
					focusHistory = UICamera.selectedObject;
					ShowYesNo(grenade.grenadeName, grenade.grenadeDescription, "YES", "NO", DoYesClick, DoNoClick, true, true);
				}
				else
				{
					tryMeLabel.enabled = false;
					isOkDialog = true;
					focusHistory = UICamera.selectedObject;
					ShowOk(grenade.grenadeName, grenade.grenadeDescription, "OK", DoNoClick, true);
				}
			}
		}
		
		// The ruby share button shows only for rubies and the level-up share button only after a
		// level-up; both are hidden when GameParameters.hideAllFB is 1.
		if (weaponType == GrenadeManager.GrenadeType.Bucks)
			NGUITools.SetActive(fbRubyButton, true);
		else
			NGUITools.SetActive(fbRubyButton, false);
		
		if (showShare)
			NGUITools.SetActive(fbButton, true);
		else
			NGUITools.SetActive(fbButton, false);
		
		if (GameParameters.hideAllFB == 1) {
			NGUITools.SetActive(fbButton, false);
			NGUITools.SetActive(fbRubyButton, false);
		}
		
		// Reapplies the time scale read on entry, so opening the dialog leaves the game's time
		// scale as it was.
		Time.timeScale = timeScaleOnOpen;
		
		return true;
	}
	
	public void ShareClicked()
	{
		Debug.Log("Share clicked, weapon name = " + weaponName);
		SocialManager.instance.ShareWeaponLevelUp(weaponName, newLevel);
	}
	
	private void DisableLevelsStuff()
	{
		lvl1Group.SetActiveRecursively(false);
		lvl2Group.SetActiveRecursively(false);
		lvl3Group.SetActiveRecursively(false);
		lvl4Group.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Shows or hides one row's stars; turning a row on also colours both of its bars blue, while
	/// turning it off leaves the gray set on opening.
	/// </summary>
	private void EnableStars(UISprite[] stars, bool turnOn, int lvl)
	{
		foreach (UISprite s in stars)
			s.enabled = turnOn;
		
		if (turnOn)
		{
			if (lvl == 1) lvl1Bar.color = myBlue;
			if (lvl == 2) lvl2Bar.color = myBlue;
			if (lvl == 3) lvl3Bar.color = myBlue;
			if (lvl == 4) lvl4Bar.color = myBlue;
			
			if (lvl == 1) lvl1Bar2.color = myBlue;
			if (lvl == 2) lvl2Bar2.color = myBlue;
			if (lvl == 3) lvl3Bar2.color = myBlue;
			if (lvl == 4) lvl4Bar2.color = myBlue;
		}
	}
	
	/// <summary>
	/// Called by each star's position tween when it finishes. When the last star lands, the bars
	/// coloured are those of level N, where N is the number of stars stamped; for example, a row of
	/// 3 stars colours the level 3 bars.
	/// </summary>
	public void StarStamped()
	{
		starsStamped++;
		
		PlayCheckmarkStamp();
		
		if (starsStamped == starsToAnimate)
		{
			// we are on the last one!
			if (starsStamped == 1)
			{
				lvl1Bar.color = myBlue;
				lvl1Bar2.color = myBlue;
			}
			else if (starsStamped == 2)
			{
				lvl2Bar.color = myBlue;
				lvl2Bar2.color = myBlue;
			}
			else if (starsStamped == 3)
			{
				lvl3Bar.color = myBlue;
				lvl3Bar2.color = myBlue;
			}
			else if (starsStamped == 4)
			{
				lvl4Bar.color = myBlue;
				lvl4Bar2.color = myBlue;
			}
		}
	}
	
	/// <summary>
	/// Each star starts hidden at scale 450 and 550 units above its place, then scales and slides
	/// into place after its own delay. The delays run 0.5, 1.2, 1.9 seconds and so on.
	/// </summary>
	private void EnableAnimateStars(UISprite[] stars)
	{
		float baseDelay = 0.5f;
		float duration = 0.6f;
		int xDeltaSign = 0;
		
		starsToAnimate = stars.Length;
		starsStamped = 0;
		
		foreach (UISprite s in stars)
		{
			s.enabled = false;
			
			TweenScale scale = s.gameObject.AddComponent<TweenScale>();
			scale.method = UITweener.Method.EaseIn;
			scale.enabled = false;
			scale.from = new Vector3(450, 450, 1);
			scale.to = s.cachedTransform.localScale;
			scale.delay = baseDelay;
			StartCoroutine( DelayedActivateStar(s, baseDelay));
			scale.duration = duration;
			
			TweenPosition pos = s.gameObject.AddComponent<TweenPosition>();
			pos.to = s.cachedTransform.localPosition;
			pos.method = UITweener.Method.EaseIn;
			Vector3 fromPos = pos.to;
			fromPos.y += 550;
			// Horizontal start offsets by star index are -150, 0, +150 and +250; any later star
			// gets no offset.
			if (xDeltaSign == 0) fromPos.x -= 150;
			else if (xDeltaSign == 2) fromPos.x += 150;
			else if (xDeltaSign == 3) fromPos.x += 250;
			pos.from = fromPos;
			pos.delay = baseDelay;
			pos.duration = duration;
			
			pos.eventReceiver = gameObject;
			pos.callWhenFinished = "StarStamped";
			
			pos.Play();
			
			// Snaps the star to its start pose during the delay, so it appears there when
			// DelayedActivateStar enables it.
			s.cachedTransform.localScale = scale.from;
			s.cachedTransform.localPosition = pos.from;
			
			scale.Play();
			
			baseDelay += 0.7f;
			xDeltaSign++;
		}
		
		// After the loop, baseDelay is the last star's delay plus 0.7. With 3 stars it is 2.6, the
		// last star lands at 2.5 seconds, and dismissal unlocks at 3.1 seconds.
		StartCoroutine(DelayedActivateDismiss(baseDelay));
	}
	
	IEnumerator DelayedActivateDismiss(float del)
	{
		yield return new WaitForSeconds(del + 0.5f);
		
		SetOkEnabled(true);
		canDismiss = true;
	}
	
	IEnumerator DelayedActivateStar(UISprite s, float del)
	{
		yield return new WaitForSeconds(del);
		s.enabled = true;
	}
	
	/// <summary>
	/// Removes the tween components that EnableAnimateStars adds to each star.
	/// </summary>
	private void CleanupStars(UISprite[] stars)
	{
		foreach (UISprite s in stars)
		{
			TweenScale scale = s.GetComponent<TweenScale>();
			Destroy(scale);
			TweenPosition pos = s.GetComponent<TweenPosition>();
			Destroy(pos);
		}
	}
	
	private void DoYesClick()
	{
		GrenadeManager.instance.SwitchWeapon(weaponShown);
		
		// fixed issue with auto play on token weapons.
		if (WeaponSelectDialog.currInstance != null && WeaponSelectDialog.currInstance.IsShowing())
			WeaponSelectDialog.currInstance.Dismiss();
		
		PowerupActive.Refresh();
		
		DialogClosed();
		// Runs after DialogClosed has restored timeScaleOnOpen, so GameController sets the final
		// time scale when the player equips.
		GameController.ResetTimeScale();
	}
	
	private void DoNoClick()
	{
		// Returns UI focus to the object that was selected before the dialog opened, when one was
		// recorded.
		if (focusHistory != null)
			UICamera.selectedObject = focusHistory;
		
		DialogClosed();	
	}
	
	/// <summary>
	/// Undoes what ShowWeaponDialog set up: effects, enemy pause, the active flag, time scale and
	/// render quality. It then reactivates the available powerup buttons.
	/// </summary>
	private void DialogClosed()
	{
		if (levelUpParticles != null)
		{
			levelUpParticles.Deactivate();
			levelUpParticles2.Deactivate();
			raysSpin1.doSpin = false;
			raysSpin2.doSpin = false;
		}
		
		EnemyManager.instance.pauseBearMovement = false;
		EnemyManager.instance.pauseBearSpawning = false;
		
		isActive = false;
		
		Time.timeScale = timeScaleOnOpen;
		
		QualitySet.instance.ResetQuality();
		
		PowerupActive.ActivateAvailButtons();
	}
	
	/// <summary>
	/// The back button acts as OK on single-button cards and as NO on yes/no cards.
	/// </summary>
	public void CloseOnBack()
	{
		if (isOkDialog)
			OkClicked();
		else
			NoClicked();	
	}
}
