/*
 * Animates a reward popping out of a crate drop and then credits it to the inventory.
 * MoveCrate3DObj shows the crate and then a grenade model. Move3DObjNoCrate shows the model alone.
 * MoveCrateSprite shows the crate and then a UI icon with a count. The crate paths wait up to four
 * seconds for a click, burst the crate, hold the reward for timeToShowWeapon and move it toward a
 * HUD target. Each path ends in AfterWeaponAnimation, which adds the items and keeps a per-weapon
 * sighting count in KeychainPrefs. The first sighting and later ones lead to different preview or
 * equip buttons.
 */
using UnityEngine;
using System.Collections;

//a player -handled- drop
public class CrateItemPopup : MonoBehaviour {

	public float timeToShowWeapon = 1.5f; //the time to show a weapon up close before it moves
	
	public UITexture crateSprite;
	public UILabel numLabel;
	public TweenScale scaleTween;
	public TweenPosition moveInTween;
	public TweenPosition moveOutTween;
	/// <summary>
	/// Read in Awake and restored before every animation, so each drop starts from the same place.
	/// </summary>
	Vector3 initPosition;
	
	public GameObject spriteVisuals;
	
	bool waitingForClick;
	/// <summary>
	/// Set by TweenCrateIntoPosition and stopped at the end of the crate routines. The no-crate
	/// path does not touch it.
	/// </summary>
	SpinXTimes crateSpin;
	/// <summary>
	/// Holds the running sprite routine so that Reset can stop that one coroutine.
	/// </summary>
	IEnumerator crateSpriteRoutine;

  public void PlayAmmoSound()
  {
	SoundManager.instance.PlaySoundFromResources("Sounds/Game/SndGame_ammo_add",
													audio,
													false,
													1f, false, false, 1.0f, false);
  }
	
	void Awake()
	{
		initPosition = this.transform.localPosition;
		
		// The collider starts off, so clicks only register during the wait window that the crate
		// routines open.
		this.collider.enabled = false;
		spriteVisuals.transform.localScale = Vector3.zero;
		numLabel.enabled = false;
	}
	
	public void Reset()
	{
		StopCoroutine(crateSpriteRoutine);		
		crateSprite.enabled = false;
		moveOutTween.Reset();
		scaleTween.Reset();
		this.collider.enabled = false;
	}
	
	public void MoveCrate3DObj(GrenadeManager.GrenadeType weapon, bool isSuperWeapon, int countToAdd, Vector3 worldPos, bool rightSide, InventoryManager.ComsumableType weaponConsumableToAdd)
	{
		crateSprite.enabled = false;
		numLabel.enabled = false;	
		
		// When no model can be prepared, the drop goes to Hud.SetCrateSprite with a final true
		// argument, and no 3D animation runs.
		Grenade grenadeObj = GrenadeManager.instance.PrepGrenadeForCrateDrop(weapon, worldPos);
		
		if (grenadeObj == null)
		{
			Hud.instance.SetCrateSprite(weapon, isSuperWeapon, worldPos, countToAdd, weaponConsumableToAdd, true);
			return;
		}
		
		crateSprite.transform.localScale = Vector3.zero;
		this.transform.localPosition = initPosition;
		
		StartCoroutine(MoveCrate3DObjRoutine(weapon, countToAdd, rightSide, grenadeObj, weaponConsumableToAdd));
	}
	
	public void Move3DObjNoCrate(GrenadeManager.GrenadeType weapon, bool isSuperWeapon, int countToAdd, Vector3 worldPos, bool rightSide, InventoryManager.ComsumableType weaponConsumableToAdd)
	{
		crateSprite.enabled = false;
		numLabel.enabled = false;	
		
		Grenade grenadeObj = GrenadeManager.instance.PrepGrenadeForCrateDrop(weapon, worldPos);
		
		if (grenadeObj == null)
		{
			Hud.instance.SetCrateSprite(weapon, isSuperWeapon, worldPos, countToAdd, weaponConsumableToAdd, true);
			return;
		}
		
		crateSprite.transform.localScale = Vector3.zero;
		this.transform.localPosition = initPosition;
		
		StartCoroutine(Move3DObjNoCrateRoutine(weapon, countToAdd, rightSide, grenadeObj, weaponConsumableToAdd));
	}
	
	/// <summary>
	/// A click clears waitingForClick, which ends the wait loop at its next poll. Turning the
	/// collider off ignores further clicks.
	/// </summary>
	void OnClick()
	{
		waitingForClick = false;
		this.collider.enabled = false;
	}
	
	IEnumerator MoveCrate3DObjRoutine(	GrenadeManager.GrenadeType weapon,
											int countToAdd,
											bool rightSide,
											Grenade grenadeObj,
											InventoryManager.ComsumableType weaponConsumableToAdd)
	{
		float dur = TweenCrateIntoPosition(grenadeObj.transform.localPosition);
		
		yield return new WaitForSeconds(dur);
		
		int secondTenths = 0;
		waitingForClick = true;
		this.collider.enabled = true;
		// The loop polls 40 times at 0.1 s, about four seconds in all, unless a click ends it
		// sooner.
		while (secondTenths < 40 && waitingForClick)
		{
			yield return new WaitForSeconds(0.1f);
			secondTenths++;
		}
		this.collider.enabled = false;	
		
		// The Nuke model grows to half size, while every other model grows to full size.
		Vector3 tweenGrenadeSizeTo = Vector3.one;
		
		if (weapon == GrenadeManager.GrenadeType.Nuke)
		{
			tweenGrenadeSizeTo = new Vector3(0.5f, 0.5f, 0.5f);
		}
		
		// The added tweens start disabled. Scale plays at once, but the position tween waits until
		// the reward leaves.
		TweenPosition tweenPos = grenadeObj.gameObject.AddComponent<TweenPosition>();
		tweenPos.enabled = false;
		TweenScale tweenScale = grenadeObj.gameObject.AddComponent<TweenScale>();
		tweenScale.enabled = false;

		tweenPos.duration = 0.8f;	
		// The model starts at (0, 1.7, 0), where TweenCrateIntoPosition leaves the crate, and
		// later drops toward y -0.5.
		tweenPos.from = new Vector3(0f, 1.7f, 0f);
		tweenPos.to = new Vector3(0f, -0.5f, 0f);
		tweenPos.Reset();	
		
		grenadeObj.transform.localPosition = new Vector3(0f, 1.7f, 0f);
		
		tweenScale.duration = 0.8f;	
		tweenScale.from = Vector3.zero;
		tweenScale.to = tweenGrenadeSizeTo;
		tweenScale.Reset();	
		
		tweenScale.Play(true);
		
		// The fuse runs from here until StopFuse is called after the move out.
		grenadeObj.StartFuse();
		
		SpinXTimes weaponSpin = grenadeObj.gameObject.AddComponent<SpinXTimes>();
		weaponSpin.doSpin = true;
		weaponSpin.rotationsPerSecond = new Vector3(0f, 0.65f, 0f);
		
		yield return new WaitForSeconds(0.1f);
		
		// The crate bursts 0.1 s after the model starts growing.
		PopupCrate.instance.Explode();
		if (weapon == GrenadeManager.GrenadeType.Bucks)
		{
			yield return new WaitForSeconds(0.3f);
			SoundManager.instance.PlaySoundFromResources("Sounds/Game/SndGame_gem", true, 1.0f, false);
		}
		
		yield return new WaitForSeconds(timeToShowWeapon);
		
		if (weapon == GrenadeManager.GrenadeType.Bucks)
		{
			// For Bucks, target z spans -2.5 to 2.5 by the ruby widget's share of screen width. A
			// widget at 80% gives z = -2.5 + 4 = 1.5, and y rises by 4 to 3.5. Other weapons shift
			// z by one toward their side.
			var rubyWidgetPos = Hud.instance.hudCamera.WorldToScreenPoint(Hud.instance.rubyWidget.transform.position);
			var percentWidth = rubyWidgetPos.x / Screen.width;
			tweenPos.to.y += 4f;
			tweenPos.to.z = -2.5f + (5f * percentWidth);
		} else if (rightSide)
		{
			tweenPos.to.z += (1f);
		} else
		{
			tweenPos.to.z -= (1f);
		}
		
		// The model moves and shrinks together, because the scale tween is played backwards.
		tweenPos.Play(true);
		var tween2 = tweenScale;
		tween2.Play(false);
		
		yield return new WaitForSeconds(tweenPos.duration + 0.1f);
		
		grenadeObj.StopFuse();
		
		AfterWeaponAnimation(weapon, rightSide, countToAdd, weaponConsumableToAdd);
		
		grenadeObj.alreadyCollected = false;
		GrenadeManager.instance.CollectGrenade(grenadeObj);
		
		// The added tweens and spin are removed and scale reset to one, so the pooled model
		// carries none of them afterwards.
		Destroy(tweenPos);
		Destroy(tweenScale);
		Destroy(weaponSpin);
		grenadeObj.transform.localScale = Vector3.one;
		
		crateSpin.doSpin = false;
	}
	
	IEnumerator Move3DObjNoCrateRoutine(	GrenadeManager.GrenadeType weapon,
											int countToAdd,
											bool rightSide,
											Grenade grenadeObj,
											InventoryManager.ComsumableType weaponConsumableToAdd)
	{
		
		// These are added before Tween3DObjIntoPosition, which fetches them with GetComponent on
		// the same object.
		TweenPosition tweenPos = grenadeObj.gameObject.AddComponent<TweenPosition>();
		TweenScale tweenScale = grenadeObj.gameObject.AddComponent<TweenScale>();
		SpinXTimes weaponSpin = grenadeObj.gameObject.AddComponent<SpinXTimes>();
		
		float dur = Tween3DObjIntoPosition(grenadeObj.transform, grenadeObj.transform.localPosition);
		
		yield return new WaitForSeconds(dur);
		
		Vector3 tweenGrenadeSizeTo = Vector3.one;
		
		if (weapon == GrenadeManager.GrenadeType.Nuke)
		{
			tweenGrenadeSizeTo = new Vector3(0.5f, 0.5f, 0.5f);
		}
		
		weaponSpin.doSpin = true;
		weaponSpin.rotationsPerSecond = new Vector3(0f, 0.65f, 0f);
		if (weapon == GrenadeManager.GrenadeType.Bucks)
		{
			yield return new WaitForSeconds(0.3f);
			SoundManager.instance.PlaySoundFromResources("Sounds/Game/SndGame_gem", true, 1.0f, false);
		}
		
		yield return new WaitForSeconds(timeToShowWeapon);
		
		if (weapon == GrenadeManager.GrenadeType.Bucks)
		{
			var rubyWidgetPos = Hud.instance.hudCamera.WorldToScreenPoint(Hud.instance.rubyWidget.transform.position);
			var percentWidth = rubyWidgetPos.x / Screen.width;
			tweenPos.to.y += 4f;
			tweenPos.to.z = -2.5f + (5f * percentWidth);
		} else if (rightSide)
		{
			// Absolute targets are used here because the start point is read from wherever the
			// model currently sits. Bucks keeps the entry target (0, 1.7, 0), raised to y 5.7.
			tweenPos.to = new Vector3(0f, -0.5f, 1f);
		} else
		{
			tweenPos.to = new Vector3(0f, -0.5f, -1f);
		}
		
		// Reset comes after from is set, so the move starts at the current position. Scale then
		// goes from one to zero.
		tweenPos.from = grenadeObj.transform.localPosition;

		tweenPos.Reset();
		tweenPos.Play(true);

		tweenScale.from = Vector3.one;
		tweenScale.to = Vector3.zero;
		tweenScale.Reset();
		tweenScale.Play(true);
		
		yield return new WaitForSeconds(tweenPos.duration + 0.1f);
		
		AfterWeaponAnimation(weapon, rightSide, countToAdd, weaponConsumableToAdd);
		
		grenadeObj.alreadyCollected = false;
		GrenadeManager.instance.CollectGrenade(grenadeObj);
		
		weaponSpin.doSpin = false;
		Destroy(tweenPos);
		Destroy(tweenScale);
		Destroy(weaponSpin);
		grenadeObj.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Parents the crate under the truck's grenade spawn point and treats the argument as a local
	/// position there. Over 0.8 s the crate grows from zero and moves to (0, 1.7, 0) while
	/// spinning. The returned duration is what callers wait.
	/// </summary>
	float TweenCrateIntoPosition(Vector3 worldPos)
	{
		PopupCrate.instance.transform.parent = Truck.instance.grenadeSpawnPoint;
		PopupCrate.instance.transform.localPosition = worldPos;	
		
		TweenPosition tweenPos = PopupCrate.instance.gameObject.GetComponent<TweenPosition>();
		TweenScale tweenScale = PopupCrate.instance.gameObject.GetComponent<TweenScale>();
		crateSpin = PopupCrate.instance.gameObject.GetComponent<SpinXTimes>();
		crateSpin.doSpin = true;
		
		tweenPos.duration = 0.8f;	
		tweenPos.from = PopupCrate.instance.transform.localPosition;
		tweenPos.to = new Vector3(0f, 1.7f, 0f);
		tweenPos.Reset();	
		
		tweenScale.duration = 0.8f;	
		tweenScale.from = Vector3.zero;
		tweenScale.to = Vector3.one;
		tweenScale.Reset();	
		
		PopupCrate.instance.Show();
		
		tweenPos.Play(true);
		tweenScale.Play(true);
		
		return tweenPos.duration;
	}
	
	/// <summary>
	/// This matches the crate entry but acts on the object itself. Scale is zeroed directly and the
	/// tweens are not reset.
	/// </summary>
	float Tween3DObjIntoPosition(Transform obj, Vector3 worldPos)
	{
		obj.parent = Truck.instance.grenadeSpawnPoint;
		obj.localPosition = worldPos;	
		obj.localScale = Vector3.zero;
		
		TweenPosition tweenPos = obj.GetComponent<TweenPosition>();
		TweenScale tweenScale = obj.GetComponent<TweenScale>();
		obj.GetComponent<SpinXTimes>().doSpin = true;
		
		tweenPos.duration = 0.8f;	
		tweenPos.from = obj.localPosition;
		tweenPos.to = new Vector3(0f, 1.7f, 0f);
		
		tweenScale.duration = 0.8f;	
		tweenScale.from = Vector3.zero;
		tweenScale.to = Vector3.one;
		
		tweenPos.Play(true);
		tweenScale.Play(true);
		
		return tweenPos.duration;
	}
	
	/// <summary>
	/// The icon is set to 180 units and loaded through GrenadeManager.IconFor, with the label
	/// showing the count. The routine is stored so that Reset can stop it.
	/// </summary>
	public void MoveCrateSprite(GrenadeManager.GrenadeType weapon, int countToAdd, Vector3 worldSpawnPos, Vector3 target1Pos, Vector3 target2Pos, bool rightSide, InventoryManager.ComsumableType weaponConsumableToAdd)
	{
		crateSprite.transform.localScale = new Vector3(180f, 180f, 1f);
		crateSprite.mainTexture = Resources.Load(GrenadeManager.IconFor(weapon)) as Texture2D;
		numLabel.text = countToAdd.ToString();
		
		this.transform.localPosition = initPosition;
		moveOutTween.from = target1Pos;
		scaleTween.from = Vector3.zero;
		scaleTween.Reset();
		spriteVisuals.transform.localScale = Vector3.zero;
		
		StartCoroutine(crateSpriteRoutine = MoveCrateSpriteRoutine(weapon, countToAdd, rightSide, worldSpawnPos, weaponConsumableToAdd));
	}
	
	IEnumerator MoveCrateSpriteRoutine(	GrenadeManager.GrenadeType weapon,
											int countToAdd,
											bool rightSide,
											Vector3 worldSpawnPos,
											InventoryManager.ComsumableType weaponConsumableToAdd)
	{
		// The world spawn point is converted into the truck's local space before it is handed to
		// TweenCrateIntoPosition.
		Vector3 localSpawnPos = Truck.instance.transform.InverseTransformPoint(worldSpawnPos);
		
		float dur = TweenCrateIntoPosition(localSpawnPos);
		
		yield return new WaitForSeconds(dur);
		
		int secondTenths = 0;
		waitingForClick = true;
		this.collider.enabled = true;
		while (secondTenths < 40 && waitingForClick)
		{
			yield return new WaitForSeconds(0.1f);
			secondTenths++;
		}
		this.collider.enabled = false;	
		
		// After the click wait, the icon appears and scales in as the crate bursts.
		crateSprite.enabled = true;
		scaleTween.Play(true);
		
		PopupCrate.instance.Explode();
		
		yield return new WaitForSeconds(timeToShowWeapon);
		
		if (weapon == GrenadeManager.GrenadeType.Bucks) //switch to rubies
		{
			// The target is a HUD element chosen by weapon and side, converted into this object's
			// local space. It is then lowered 200 units.
			moveOutTween.to = this.transform.InverseTransformPoint(Hud.instance.coinsLabel.transform.position);
		} else if (rightSide)
		{
			moveOutTween.to = this.transform.InverseTransformPoint(Hud.instance.rightToolbox.transform.position);
		} else
		{
			moveOutTween.to = this.transform.InverseTransformPoint(Hud.instance.leftToolbox.transform.position);
		}
		
		moveOutTween.to.y -= 200f;
		moveOutTween.Play(true);
		var tween2 = scaleTween;
		tween2.Play(false);
		
		yield return new WaitForSeconds(moveOutTween.duration + 0.1f);
		
		AfterWeaponAnimation(weapon, rightSide, countToAdd, weaponConsumableToAdd);
		
		crateSpin.doSpin = false;
		crateSprite.enabled = false;		
	}
	
	/// <summary>
	/// An unseen weapon reads as 0.
	/// </summary>
	int NumTimesSeenBefore(GrenadeManager.GrenadeType weapon)
	{
		string key = GrenadeManager.IconFor(weapon);
		int num = KeychainPrefs.GetInt(key + "_seenCrateDrop", 0);
		return num;
	}
	
	void AfterWeaponAnimation(	GrenadeManager.GrenadeType weapon,
								bool rightSide,
								int numWeaponsToAdd,
								InventoryManager.ComsumableType weaponConsumableToAdd)
	{
		// Items are credited before any sound or HUD feedback.
		InventoryManager.instance.AddItemCount(weaponConsumableToAdd, numWeaponsToAdd, InventoryManager.TransactionType.Earned, true);
		
		spriteVisuals.transform.localScale = Vector3.zero;
		int timesSeen = NumTimesSeenBefore(weapon);
		// The count stops at 2, since only whether it is zero matters below. A first drop reads 0
		// and writes 1, and a third drop reads 2 and writes nothing.
		if (timesSeen < 2)
		{
			string key = GrenadeManager.IconFor(weapon);
			KeychainPrefs.SetInt(key + "_seenCrateDrop", timesSeen + 1);
		}
		
		PlayAmmoSound();
		if (weapon == GrenadeManager.GrenadeType.Bucks)
		{
			LifetimeStatsTracker.instance.IncrementEarnedRubies(1);
			RoundStatsTracker.instance.IncrementEarnedRubies(1);
			
			// A first ruby drop queues a pending unlock.
			if (timesSeen == 0)
			{
				EnemyManager.instance.AddPendingUnlock(GrenadeManager.GrenadeType.Bucks);
			}
			
		} else
		{
			// On a first sighting, the side's preview button is raised and left up. On later
			// right-side drops, Nuke and RepairKit activate and throb their powerup, and other
			// types go through ShowWeaponButtonIfNecessary.
			if (rightSide)
			{
				if (timesSeen == 0)
				{
					Hud.instance.previewButtonRight.ActivateAndLeaveUp(weapon, false, false); 
				} else
				{
					switch (weapon)
					{
						case GrenadeManager.GrenadeType.Nuke:
							PowerupActive.ActivateButton(InventoryManager.ComsumableType.Nukes);
							PowerupManager.instance.Throb(InventoryManager.ComsumableType.Nukes);
							break;
						case GrenadeManager.GrenadeType.RepairKit:
							PowerupActive.ActivateButton(InventoryManager.ComsumableType.RepairKits);
							PowerupManager.instance.Throb(InventoryManager.ComsumableType.RepairKits);
							break;
						default:
							ShowWeaponButtonIfNecessary(Hud.instance.previewButtonRight, weapon);
							break;
					}
				}
			} else
			{
				if (timesSeen == 0)
				{
					Hud.instance.previewButtonLeft.ActivateAndLeaveUp(weapon, false, false);
				} else
				{
					ShowWeaponButtonIfNecessary(Hud.instance.previewButtonLeft, weapon);
				}
			}
			
			// The toolbox overrides are cleared after 5 s, but only after repeat sightings.
			if (timesSeen != 0)
			{
				StartCoroutine(CleanupPreviewButton(5f));
			}
		}
		
	}
	
	/// <summary>
	/// Offers an equip button for Mallet when the current mallet is not Big, for ElecFence when the
	/// fence is inactive, and for FlameBale when it is not the current weapon. Any other type gets
	/// one when it differs from the current weapon.
	/// </summary>
	void ShowWeaponButtonIfNecessary(WeaponPreviewButton button, GrenadeManager.GrenadeType droppedType)
	{
		if ((MalletManagerFix.instance.currMalletType != Mallet.MalletType.Big && droppedType == GrenadeManager.GrenadeType.Mallet)
			|| (!ElectricFence.instance.IsActive() && droppedType == GrenadeManager.GrenadeType.ElecFence)
			|| (GrenadeManager.instance.currentWeapon != GrenadeManager.GrenadeType.FlameBale && droppedType == GrenadeManager.GrenadeType.FlameBale))
		{
			button.ActivateForEquip(droppedType, false, false, 6f);
			button.SetForEquip();
		} else if (droppedType != GrenadeManager.instance.currentWeapon
			&& droppedType != GrenadeManager.GrenadeType.ElecFence
			&& droppedType != GrenadeManager.GrenadeType.Mallet
			&& droppedType != GrenadeManager.GrenadeType.FlameBale)
		{
			button.ActivateForEquip(droppedType, false, false, 6f);
			button.SetForEquip();
		}
	}
	
	/// <summary>
	/// Clears both HUD toolbox overrides once the lifetime has passed.
	/// </summary>
	IEnumerator CleanupPreviewButton(float lifetime)
	{
		yield return new WaitForSeconds(lifetime);
		Hud.instance.rightToolboxOverride = null;
		Hud.instance.leftToolboxOverride = null;
	}
	
}
