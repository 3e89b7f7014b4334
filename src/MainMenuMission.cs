/*
 * One mission slot on the menu, tied to an entry of MissionManager's ActiveMissions by
 * MissionIndex. Init fills in the description, stars, progress bar and buy button. After game
 * over, Init also spots a finished mission, logs it and starts SwapOut. SwapOut stamps a
 * checkmark, completes the mission, waits for the XP animation, slides the panel out, requests a
 * replacement, reruns Init and slides the panel back in. isIniting stops Start, OnEnable and the
 * activation listener from each queueing another delayed Init, and isSwapping lets OnDisable put
 * an interrupted slide back in place.
 */
using System;
using System.Collections;
using UnityEngine;

public class MainMenuMission : MonoBehaviour {
	public int MissionIndex;
	
	public UILabel Description;
	public UISprite[] Stars;
	public UISlider Progress;
	public UILabel ProgressText;
	public UILabel priceText;
	public GameObject buyButton;
	public bool buyEnabled;
	
	public float TweenTime;
	
	private Vector3 StartPos;
	public int FlashAmount;
	public UISprite Checkmark;

	public Transform weaponMissionBG;
	public UISprite weaponMissionIcon;

	public void PlayMissionPanelIn(float delay) {
		SoundManager.instance.PlaySoundFromResourcesDelayed("Sounds/GUI/SndGUI_mission_in", audio, delay);
	}

	public void PlayMissionPanelOut() {
		SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_mission_out", audio);
	}
	
	public void PlayCheckmarkStamp() {
		SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_check_mark", audio);
	}
	
	private bool HasStarted = true;
	private float InitDelay = 0.05f;
	
	
	public void Awake() {
		StartPos = transform.localPosition;
	}
	public void Start() {
		MissionManager.Singleton.RegisterMissionLoadingListener(gameObject);

		if (!isIniting) {
			StartCoroutine(InitDelayed());
		}
		// curPos holds the resting position that OnDisable restores if a swap is cut short.
		curPos = transform.localPosition;
		}

	public void RefreshMission() {
		if(Checkmark) {
			Checkmark.enabled = false;
		}
		
		Init(true);
	}
	
	public void OnDisable() {
		// Clearing the flag lets the next OnEnable queue a fresh Init, since a coroutine stopped
		// by deactivation never reaches its own reset.
		isIniting = false;
		if (isSwapping) {
			isSwapping = false;
			transform.localPosition = curPos;
		}
	}
	
	private int GetPrice() {
		// Any difficulty other than Easy or Medium is charged the hard price.
		switch(MissionManager.Singleton.ActiveMissions[MissionIndex].Difficulty) {
		case Mission.DifficultyType.Easy:
			return (int)GameParameters.easyMissionPrice;
		case Mission.DifficultyType.Medium:
			return (int)GameParameters.medMissionPrice;
		default:
			return (int)GameParameters.hardMissionPrice;
		}
	}
	
	public void BuyClicked() {
		// Ignored while buying is off, as it is during a swap, or when the mission is already
		// done.
		if(!buyEnabled || MissionManager.Singleton.ActiveMissions[MissionIndex].IsFinished()) {
			return;
		}
		
		int price = GetPrice();
		// Too few Bucks opens the ruby purchase panel instead of the confirmation dialog.
		if(InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Bucks) < price){
			IAPPanel.rubyInstance.Show(true);
		} else {
			string purchaseString = "Complete mission for " + price + " rubies?";
			if(price == 1) {
				purchaseString = "Complete mission for 1 ruby?";
			}
			// Bucks are spent only in the YES callback, which captures price.
			Dialog.Instance.ShowYesNo("Complete Mission?", purchaseString, "YES", "NO", delegate() {
				InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, -price, InventoryManager.TransactionType.Spent, true);
				string purchaseKey = "BoughtMission" + MissionManager.Singleton.ActiveMissions[MissionIndex].Key;
				Yerdy.PurchasedItem(purchaseKey, YerdyHandler.CurrencyDict(price, 0), false);
				MissionManager.Singleton.RefreshSpecificMission(this);
				buyEnabled = false;
			});
		}
	}
	
	public void ForceFinish() {
		MissionManager.Singleton.ActiveMissions[MissionIndex].MakeFinished();
	}
	
	[HideInInspector]
	public bool isIniting = false;
	public void Init(bool allowSwapOut, bool isFromSwapOut = false) {
		// The weapon icon is hidden on every Init; SetUpWeaponMissionIcon scales it back up only
		// for weapon missions.
		weaponMissionBG.localScale = Vector3.zero;
		weaponMissionIcon.transform.localScale = Vector3.zero;

		// This is set first so that delayed Init requests are ignored while it runs; it is cleared
		// below unless a swap takes over.
		isIniting = true;	
		MissionManager m = MissionManager.Singleton;
		// A missing manager, an index past the active missions, or a slot that tests false hides
		// the whole panel instead.
		if (m && (m.ActiveMissions.Length > MissionIndex) && m.ActiveMissions[MissionIndex]) {
			if (priceText != null) {
				priceText.text = GetPrice().ToString();
				// The buy button shows only at game over with no saved game pending.
				if(GameController.instance.isGameOverState && !SaveGame.instance.IsSavedGamePending()) {
					NGUITools.SetActive(buyButton, true);
				} else {
					NGUITools.SetActive(buyButton, false);
				}
			}

			GrenadeManager.GrenadeType weaponType = CheckForWeaponMission(m.ActiveMissions[MissionIndex]);
			if(weaponType != GrenadeManager.GrenadeType.None && weaponType != GrenadeManager.GrenadeType.Mallet) {
				// Some weapon mission
				SetUpWeaponMissionIcon(weaponType);
			}
			
			// Only an Init that allows swapping, at game over, on a finished mission counts the
			// completion. For example, a stored MissionsFinished of 4 becomes 5 and is logged as a
			// bucketed range.
			if(allowSwapOut && (GameController.instance.isGameOverState) && m.ActiveMissions[MissionIndex].IsFinished()) {
				int missionsFinished = KeychainPrefs.GetInt("MissionsFinished", 0)+1;
				KeychainPrefs.SetInt("MissionsFinished", missionsFinished);
				StatsTracking.logEvent("MissionsFinished", new string[] {"Difficulty","HowManyToDate","BoughtOrEarned"},
					new string[] {m.ActiveMissions[MissionIndex].Difficulty.ToString(), StatsTracking.ToRange(missionsFinished, StatsTracking.playTimeMinuteBuckets), m.ActiveMissions[MissionIndex].wasBought ? "Bought" : "Earned"});
				m.ActiveMissions[MissionIndex].wasBought = false;
				StartCoroutine("SwapOut");
				
			} else {
				buyEnabled = true;

				if (Checkmark) {
					Checkmark.enabled = false;
				}
				// Animation is disabling the init flag
				// We want to reset it if not being animated
				if (!isFromSwapOut) {
					isIniting = false;
				}
			}

			Description.text = m.ActiveMissions[MissionIndex].Description;
			// Gives 1, 2 or 3 stars; any difficulty other than Easy or Medium shows all three.
			switch(m.ActiveMissions[MissionIndex].Difficulty) {
			case (Mission.DifficultyType.Easy):
				Stars[0].enabled = true;
				Stars[1].enabled = false;
				Stars[2].enabled = false;
				break;
			case (Mission.DifficultyType.Medium):
				Stars[0].enabled = true;
				Stars[1].enabled = true;
				Stars[2].enabled = false;
				break;
			default:
				Stars[0].enabled = true;
				Stars[1].enabled = true;
				Stars[2].enabled = true;
				break;
			}
			Progress.sliderValue = m.ActiveMissions[MissionIndex].Progress;
			ProgressText.text = String.Format("{0} / {1}", m.ActiveMissions[MissionIndex].CurAmount, m.ActiveMissions[MissionIndex].GoalAmount);

			m.ActiveMissions[MissionIndex].Save();
			
			
			if (buyButton != null) {
				buyButton.transform.localScale = Vector3.one;
				// A bar above 0.9999 counts as complete and hides the buy button by zeroing its
				// scale.
				if (Progress.sliderValue > 0.9999f) {
					buyButton.transform.localScale = Vector3.zero;
				}
			}
			
		} else {
			gameObject.SetActiveRecursively(false);
		}
	}

	Vector3 curPos;
	bool isSwapping = false;

	public IEnumerator SwapOut() {
		// Buying stays blocked for the whole swap and is turned back on at the end.
		buyEnabled = false;
		isSwapping = true;
		if (Checkmark) {
			Checkmark.enabled = true;
			TweenScale tweenCheck = Checkmark.GetComponent<TweenScale>();
			if (tweenCheck != null) {
				tweenCheck.Reset();
				tweenCheck.Play(true);

				// The stamp sound and shake land 0.2 s before the tween ends, then the remaining
				// 0.2 s is waited out.
				yield return new WaitForSeconds(tweenCheck.duration - .2f);

				PlayCheckmarkStamp();
				if (Menu.instance != null && Menu.instance.pauseGameOverShake != null) {
					Menu.instance.pauseGameOverShake.QuickShake(.4f);
				} else {
					Debug.LogError("Camera shake missing");
				}
				yield return new WaitForSeconds(.2f);
			}
		}
		MissionManager.Singleton.CompleteMission(MissionIndex);
		
		yield return new WaitForSeconds(.2f);
		// Polls each frame until the XP animation is done before the panel moves.
		while(MissionManager.Singleton.RunningXPAnimation) {
			yield return new WaitForEndOfFrame();
		}
		
		curPos = transform.localPosition;
		// The out target is 1500 units left of rest and the slide-in starts 1500 units right.
		Vector3 outTarget = transform.localPosition + new Vector3(-1500, 0);
		Vector3 inTarget = transform.localPosition + new Vector3(1500, 0);
		// Elapsed time comes from realtimeSinceStartup, so the slides ignore Time.timeScale.
		float startTime = Time.realtimeSinceStartup;
		PlayMissionPanelOut();

		// The out slide lasts a fixed 0.4 s while t is divided by TweenTime. With TweenTime 0.4 it
		// reaches outTarget; with TweenTime 0.8 it ends halfway.
		while (Time.realtimeSinceStartup < startTime + .4f) {
			transform.localPosition = Vector3.Lerp(curPos, outTarget, (Time.realtimeSinceStartup - startTime) / TweenTime);
			yield return new WaitForEndOfFrame();
		}
		
		// The old mission is kept so it can be removed from completedMissions once the new one is
		// showing.
		Mission lastMission = MissionManager.Singleton.ActiveMissions[MissionIndex];
		MissionManager.Singleton.RequestNewMission(MissionIndex);
			
		// isFromSwapOut keeps isIniting set through the slide-in; the flag is cleared at the end
		// of this coroutine.
		Init(true, true);
		
		PlayMissionPanelIn(.5f);

		startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < startTime + TweenTime) {
			transform.localPosition = Vector3.Lerp(inTarget, curPos, (Time.realtimeSinceStartup - startTime) / TweenTime);
			yield return new WaitForEndOfFrame();
		}
		
		// Snaps to rest because the last lerp step can fall short of it.
		transform.localPosition = curPos;
		isSwapping = false;
		MissionManager.Singleton.completedMissions.Remove(lastMission);
		isIniting = false;
		buyEnabled = true;
	}
	
	public void SetActiveRecursiveListener() {
		if (!isIniting) {
			StartCoroutine(InitDelayed());
		}
	}
	
	/// <summary>
	/// Skipped if an Init is already queued or running.
	/// </summary>
	public void OnEnable() {
		if (!isIniting) {
			StartCoroutine(InitDelayed());
		}
	}

	public IEnumerator InitDelayed() {
		// The flag is set before the wait, so repeated enables within the 0.05 s delay queue only
		// one Init.
		isIniting = true;
		yield return new WaitForSeconds(InitDelay);
		Init(false);
	}

	private GrenadeManager.GrenadeType CheckForWeaponMission(Mission mission) {
		
		GrenadeManager.GrenadeType weaponType = GrenadeManager.GrenadeType.None;
		// The checks run in order, so a mission matching more than one takes the last match;
		// unmatched missions give None.
		if (mission is DestroyedWithMission) { weaponType = ((DestroyedWithMission)mission).Target; }
		if (mission is ItemUsedMission) { weaponType = ((ItemUsedMission)mission).Target; }
		if (mission is ItemBoughtMission) { weaponType = GrenadeManager.ConsumableToGrenade(((ItemBoughtMission)mission).Target); }
		if (mission is RepairedMission) { weaponType = GrenadeManager.GrenadeType.RepairKit; }

		return weaponType;
	}

	private void SetUpWeaponMissionIcon(GrenadeManager.GrenadeType type) {
		// The background is shown at scale 90 for every weapon mission.
		weaponMissionBG.localScale = Vector3.one * 90;
		string spriteName = GrenadeManager.IconFor(type);
		// RepairKit uses a fixed sprite name instead of the one from GrenadeManager.IconFor.
		if (type == GrenadeManager.GrenadeType.RepairKit) {
			spriteName = "RepairIcon";
		}
		weaponMissionIcon.spriteName = spriteName;
		weaponMissionIcon.MakePixelPerfect();
	}
}
