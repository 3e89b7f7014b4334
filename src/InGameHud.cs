/*
 * Runs the in-game HUD of a shooting level. It shows and hides the pause, tutorial, result, daily
 * reward and store panels, runs the pre-game countdown, and sends the end-of-level buttons to
 * scene loads through static fields on LoadNextLevel. Awake sets which panels start visible and
 * the fire button's trigger. Start gets the level details, gun and controller from ObjectBroker,
 * then either starts play after a short Invoke or shows a level info panel and sets initialized
 * after a brief real-time wait. The Retry, Next and Menu handlers reset the time scale, may run an
 * ad through RunAdIfNeeded, then set LoadNextLevel fields and call LoadNextLevel.Load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameHud : MonoBehaviour 
{
	/// <summary>
	/// Set in Start when coming from the main menu, otherwise by WaitToEnable; DoRetry does nothing
	/// until it is true, so retries in the first waitToInit seconds are ignored.
	/// </summary>
	private bool		    	initialized;
    public GameObject    		levelInfoPanelPrefab;
    /// <summary>
    /// Created only on the info-panel path in Start and left null otherwise, which is why
    /// PlayClicked checks it.
    /// </summary>
    private GameObject    		levelInfoPanel;
    public Transform    		levelInfoParent;
    public GameObject    		storePrefab;
    /// <summary>
    /// Each DoShowStore call replaces this with a new instance and drops the reference to the old
    /// one.
    /// </summary>
    private GameObject    		storePanel;
    public Camera        		uiCamera;
    public GameObject    		dailyRewardPanel;
    public UILabel       		dailyRewardAmtLabel;
    public GameObject    		dailyRewardNextButton;    
    public GameObject    		gunSightPanel;
    public GameObject			hudPanel;
    public ConsumablesWidgetNGUI missionSuccessBuckWidget;
    public TutorialScript		tutorial;
    public GameObject    		missionSucceededPanel;
    public GameObject    		missionFailedPanel;
	public GameObject    		preAdPanel;
    public UILabel       		missionFailLabel;
	public UILabel       		missionHintLabel;
    public GameObject    		promptRecalibButton;
    public GameObject    		bulletCasingPrefab;
    public Transform     		bulletSpawnPoint;
    public GameObject    		pauseMenu;
    public UITweener    		pauseMenuTween;
    public GameObject   		pauseMenuBG;
    public GameObject			vibrateToggle;
    public UILabel       		speechBubbleText;
    public TweenScale   		speechBubbleTween;
    /// <summary>
    /// Seconds of unscaled real time that WaitToEnable waits before setting initialized.
    /// </summary>
    private float         		waitToInit = .2f;
    /// <summary>
    /// Overwritten in Start with the broker's LevelDetails, or with its elite variant in elite
    /// mode.
    /// </summary>
    public LevelDetails 		levelDetails;
    public UILabel           	levelNameLabel;
    private KittensGameController controller;
    private LoadingAnimation    loading;
    public UnlockDialog			unlockDialog;
    public TPMQuiz				tpmQuizDialog;
    public PortraitWidget       hudPortrait;
    private	bool				areCrosshairsEnabled;
    public CountDown			slowMoCountdown;
    public UILabel				startCountdown;
    public UILabel				timelimitCountdown;
    public GameObject           reloadingBullet;
    public GameObject           dailyRewardBullets;
    public RefillSlider         dailyRewardBullet1;
    public RefillSlider         dailyRewardBullet2;
    public RefillSlider         dailyRewardBullet3;
    public GameObject           focusinButton;
    private Gun gun;

    public GameObject fireButton;

	/// <summary>
	/// Set while a speech bubble is showing so that PlaySpeechBubble drops other requests unless
	/// forcePlay is set.
	/// </summary>
	private bool				captionVOPlaying = false;
    /// <summary>
    /// Set when the start cinematic plays and never cleared in this class, so from then on resuming
    /// the app does not open the pause menu.
    /// </summary>
    private bool                playingCinematic = false;
	

    void Awake()
    {
        
        // Registers this HUD with ObjectBroker in the same way Start looks up other objects
        // through ObjectBroker.Get.
        ObjectBroker.Register(this);

        // Only the gun sight and the HUD panel start visible; every overlay stays hidden until a
        // game event shows it.
        NGUITools.SetActive(gunSightPanel, true);
        NGUITools.SetActive(hudPanel, true);
        NGUITools.SetActive(tutorial.gameObject, false);
        NGUITools.SetActive(pauseMenu, false);        
        NGUITools.SetActive(dailyRewardPanel, false);
        NGUITools.SetActive(missionFailedPanel, false);
        NGUITools.SetActive(missionSucceededPanel, false);
        NGUITools.SetActive(promptRecalibButton, false);
		NGUITools.SetActive(preAdPanel, false);
        focusinButton.SetActive(false);
        
        if (!SystemInfo.supportsVibration)
            vibrateToggle.SetActive(false);

        InitFireTiming();
    }

    /// <summary>
    /// Sets the trigger only on UIButtonMessage components whose functionName is "Fire": on press
    /// when the stored "UseOnPress" value is 1, otherwise on release, which is the default because
    /// a missing key reads as 0.
    /// </summary>
    public void InitFireTiming()
    {
        UIButtonMessage[] buttonMessages = fireButton.GetComponents<UIButtonMessage>();
        foreach (UIButtonMessage btn in buttonMessages)
        {
            if(btn.functionName == "Fire")
            {
                if (KeychainPrefs.GetInt("UseOnPress", 0) == 1)
                    btn.trigger = UIButtonMessage.Trigger.OnPress;
                else
                    btn.trigger = UIButtonMessage.Trigger.OnRelease;
            }
        }
    }

	void AddLevelInfoPanel()
	{
        levelInfoPanel = Instantiate(levelInfoPanelPrefab) as GameObject;
        AddPanelToHud(levelInfoPanel);		
	}

    void AddStorePanel()
    {
        storePanel = Instantiate(storePrefab) as GameObject;
        AddPanelToHud(storePanel);
    }

    /// <summary>
    /// Parents the panel under levelInfoParent and resets its local position and scale, so the
    /// prefab sits at the parent's origin at unit scale. It moves the whole hierarchy onto the HUD
    /// layer and points every UIAnchor at uiCamera, so anchoring is worked out against the HUD
    /// camera.
    /// </summary>
    void AddPanelToHud(GameObject go)
    {
        go.transform.parent = levelInfoParent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        UtilScript.SetLayerRecursively(go, LayerMask.NameToLayer("HUD"));

        UIAnchor[] anchorPanels = go.GetComponentsInChildren<UIAnchor>();
        foreach (UIAnchor anchor in anchorPanels)
            anchor.uiCamera = uiCamera;

        NGUITools.SetActive(go, true);
    }

    void Start()
    {
        loading = ObjectBroker.Get<LoadingAnimation>();
                
        LevelDetails level = ObjectBroker.Get<LevelDetails>();
        levelDetails = level;
        gun = ObjectBroker.Get<Gun>();

        // In elite mode the elite details replace the normal ones when they exist; if not, the
        // normal details are kept but still flagged isElite, so store origin strings built from
        // them read "Elite".
        if (LoadNextLevel.eliteMode)
        {
            if (levelDetails.eliteLevelDetails != null)
                levelDetails = levelDetails.eliteLevelDetails;

            levelDetails.isElite = true;
        }

        levelNameLabel.text = levelDetails.targetName;
        controller = ObjectBroker.Get<KittensGameController>();

        // From the main menu the info panel is skipped and PlayClicked runs after 0.2 s. Otherwise
        // Show gets `level`, the broker's details from before any elite swap.
        if (LoadNextLevel.fromMainMenu)
        {
            Invoke("PlayClicked", .2f);            
            initialized = true;
        }
        else
        {
            AddLevelInfoPanel();
            levelInfoPanel.GetComponent<LevelInfoPanel>().Show(level, false);
            StartCoroutine( WaitToEnable() );
        }

        // Cleared so the next load of this scene takes the info-panel path unless RetryNowClicked
        // sets it again.
        LoadNextLevel.fromMainMenu = false;

        dailyRewardBullets.SetActive(false);
    }

	public void PlayClicked()
	{
		hudPortrait.transform.localPosition = new Vector3(-350, -350, 0);

		if (levelInfoPanel != null)
        	NGUITools.SetActive(levelInfoPanel, false);

        // The tutorial runs only in the "Shoot" scene and only while TutSeen is not 1. The flag is
        // stored before the tutorial shows, so it appears once even if play is left during it;
        // TutorialFinished later starts the game.
        if (levelDetails.thisLevelSceneName == "Shoot" && KeychainPrefs.GetInt("TutSeen", 0) != 1)
        {
            KeychainPrefs.SetInt("TutSeen", 1);
            ShowTutorialPaused();
        }
        else if(controller != null)
        {   
            controller.StartGame();                                    
            StartGameCountdown(delegate() { controller.StartAferCountDown(); });
        }
        else
        {
            Debug.LogWarning("Hmm, couldn't find controller, you have a HUD in the main menu scene?");
        }
	}

    /// <summary>
    /// For a daily reward target, all three sliders are filled and UpdateDailyBullets then empties
    /// them to match shotsRemaining. The three-bullet display then replaces the reloadingBullet
    /// indicator.
    /// </summary>
    public void ActivatePortrait()
    {
        hudPortrait.shiftingEnabled = true;
        areCrosshairsEnabled = true;

        if (controller.dailyRewardTarget)
        {                                            
            dailyRewardBullet3.Fill();
            dailyRewardBullet2.Fill();
            dailyRewardBullet1.Fill();
            UpdateDailyBullets();
            dailyRewardBullets.SetActive(true);
            reloadingBullet.SetActive(false);
        }
    }

    /// <summary>
    /// With zero delay the clip plays now and its reported length is returned; with any other delay
    /// playback is scheduled and a fixed 1.5 is returned. The retry handlers pass 0 so that the
    /// scene load waits for the clip to finish.
    /// </summary>
    float PlayVO(string[] sound, float delay)
    {
        float length = 1.5f;
        if (delay == 0)
            length = SoundList.PlaySound(sound);
        else
            SoundList.PlaySoundDelayed(sound, delay);

        return length;
    }

    /// <summary>
    /// The fail voice plays 0.5 s later unless the controller has already played it. With msgOnly
    /// the hint label is cleared; otherwise it shows the level's hint. hideRetry is passed on to
    /// the panel's LevelDetailDisplay.
    /// </summary>
    public void ShowFailed(string msg, bool msgOnly = false, bool hideRetry = false)
    {
        if(!controller.failVOPplayed)
            PlayVO(SoundList.voMissionFail, .5f);

        NGUITools.SetActive(missionFailedPanel, true);

        LevelDetailDisplay levelDetailDisplay = missionFailedPanel.GetComponentInChildren<LevelDetailDisplay>();
        if (levelDetailDisplay)
        {
            levelDetailDisplay.Refresh(false, false, false);
            levelDetailDisplay.UseEliteMode(LoadNextLevel.eliteMode);
        }

		if(missionFailLabel)
	        missionFailLabel.text = msg;

		if(missionHintLabel)
		{
			if(msgOnly)
				missionHintLabel.text = string.Empty;
			else
				missionHintLabel.text = levelDetails.levelHint;
		}

        levelDetailDisplay.hideRetry = hideRetry;
    }
    
    public void ShowSucceeded(StoreItem reward, int rewardAmount)
    {
        // The success voice is scheduled 1.5 s ahead, and Refresh is told whether rewardAmount is
        // above zero.
        PlayVO(SoundList.voMissionSuccess, 1.5f);

        NGUITools.SetActive(missionSucceededPanel, true);

        LevelDetailDisplay levelDetailDisplay = missionSucceededPanel.GetComponentInChildren<LevelDetailDisplay>();
        if (levelDetailDisplay)
        {
            levelDetailDisplay.Refresh(true, rewardAmount > 0, LoadNextLevel.eliteMode);
            levelDetailDisplay.UseEliteMode(LoadNextLevel.eliteMode);
        }

        if (reward != null)
            unlockDialog.Init(reward);

		TPMCharacter tpmChar = (TPMCharacter) FindObjectOfType(typeof(TPMCharacter));
		// The quiz is offered only when a TPMCharacter in the scene was killed and its videoKey is
		// not yet stored; otherwise the reason is logged.
		if(tpmChar != null && tpmChar.gotKilled && !KeychainPrefs.HasKey(tpmChar.videoKey))
		{
			Debug.Log("Show TPM quiz  ");
			StartCoroutine(ShowTPMQuiz(tpmChar));
		}
		else
		{
			Debug.Log("TPM character null: " + (tpmChar == null));
			if(tpmChar != null)
			{
				Debug.Log("TPM character killed: " + tpmChar.gotKilled);
				Debug.Log("TPM char key unlocked: " + KeychainPrefs.HasKey(tpmChar.videoKey));
			}
		}
    }

	IEnumerator ShowTPMQuiz(TPMCharacter tpmChar)
	{
		// WaitForSeconds runs on scaled time, so this delay lengthens while the time scale is
		// lowered.
		yield return new WaitForSeconds(0.8f);
		tpmQuizDialog.InitTpmQuiz(tpmChar);
	}

	/// <summary>
	/// Takes the same world choice as DoNext but clears openLvlSelect and skips the ad check.
	/// </summary>
	public void DoContinueFromTPMQuiz()
	{
		Debug.Log("Goto main menu from quiz");


		LoadNextLevel.openLvlSelect = false;
		
		if (levelDetails.nextLevel != null)
			LoadNextLevel.worldToOpen = levelDetails.nextLevel.world;
		else
			LoadNextLevel.worldToOpen = levelDetails.world;

		DoMenu();
	}

    IEnumerator EnableAfter(GameObject go, float wait)
    {
        yield return new WaitForSeconds(wait);
        go.SetActive(true);
    }

    public void ShowDailyReward()
    {
		PlayVO(SoundList.voBirdKill, .5f);

        // The configured amount is cast to int before it is shown.
        int amt = (int)GameConfig.dailyRewardAmt;
        dailyRewardAmtLabel.text = amt.ToString();

        // The Next button stays hidden for 1.5 s so the reward panel can't be dismissed at once.
        dailyRewardNextButton.SetActive(false);
        StartCoroutine(EnableAfter(dailyRewardNextButton, 1.5f));

        NGUITools.SetActive(dailyRewardPanel, true);
        LevelDetailDisplay levelDetailDisplay = dailyRewardPanel.GetComponentInChildren<LevelDetailDisplay>();
        if (levelDetailDisplay)
        {
            levelDetailDisplay.Refresh(false, false, false);
        }
    }

    void MenuClicked()
    {
        KittensGameController.ResetTimeScale();

        if (loading != null)
            loading.Play();

        StatsTracking.logEvent("GameOver", "ButtonClicked", "Menu");

        // Goes to DoNext rather than DoMenu, so the menu opens level select on the next world.
        RunAdIfNeeded(DoNext);
    }

    void DoMenu()
    {
        Debug.Log("LOADING MAIN MENU");
        LoadNextLevel.sceneToLoad = "MainMenu";
        LoadNextLevel.Load();
    }

    void RetryClicked()
    {
        // The time scale is reset first because ExecuteDelayed waits with WaitForSeconds, which
        // would never finish while the pause menu holds time at zero.
        KittensGameController.ResetTimeScale();

        if (loading != null)
            loading.Play();

        StatsTracking.logEvent("GameOver", "ButtonClicked", "RetryFromGameOver");
		ExecuteDelayed(delegate{ DoRetry(); }, PlayVO(SoundList.voMissionRetry, 0));
    }

    void RetryNowClicked()
    {
        KittensGameController.ResetTimeScale();

        if (loading != null)
            loading.Play();

        StatsTracking.logEvent("GameOver", "ButtonClicked", "RetryFromPause");
        // Makes the reloaded scene skip the info panel and start play on its own.
        LoadNextLevel.fromMainMenu = true;
		ExecuteDelayed(delegate{ DoRetry(); }, PlayVO(SoundList.voMissionRetry, 0));
    }

    void DoRetry()
    {
        if(initialized)
        {
            LoadNextLevel.sceneToLoad = levelDetails.thisLevelSceneName;
            LoadNextLevel.Load();
        }
    }

    void NextClicked()
    {
        KittensGameController.ResetTimeScale();

        if (loading != null)
            loading.Play();

        StatsTracking.logEvent("GameOver", "ButtonClicked", "NextClicked");

		// RunAdIfNeeded is called from a coroutine, not directly inside the click handler.
		ExecuteDelayed(delegate 
        {           
            RunAdIfNeeded(DoNext);
        }, 0);
    }

    void ExecuteDelayed(System.Action action, float delay)
    {
        StartCoroutine(ExecuteDelayedX(action, delay));
    }

    /// <summary>
    /// Calls the action after delay seconds of scaled time. The coroutine belongs to this
    /// component, so the action never runs if the HUD is disabled or destroyed first.
    /// </summary>
    IEnumerator ExecuteDelayedX(System.Action action, float delay)
    {
		yield return new WaitForSeconds(delay);
        action();
    }

    void DoNext()
    {
        // Opens level select on the next level's world, or on the current world when there is no
        // next level.
        LoadNextLevel.openLvlSelect = true;

        if (levelDetails.nextLevel != null)
            LoadNextLevel.worldToOpen = levelDetails.nextLevel.world;
        else
            LoadNextLevel.worldToOpen = levelDetails.world;

        DoMenu();
    }

    void RunAdIfNeeded(System.Action doAfterAd)
    {
		Debug.Log("RunAdIfNeeded");
		// When an ad runs, the result panels are swapped for preAdPanel and the continuation is
		// handed to LoadingPanel.OnLoadingFinish, so leaving the scene depends on that callback.
		// Otherwise the continuation runs at once.
		if (ShouldRunAds())
		{
			Debug.Log("Running ads!");
			NGUITools.SetActive(preAdPanel, true);
			NGUITools.SetActive(missionFailedPanel, false);
			NGUITools.SetActive(missionSucceededPanel, false);
			LoadingPanel.instance.OnLoadingFinish = doAfterAd;
			Singleton<LoadingScript>.GetInstance.RunAds(true);			
		}
		else
		{
			Debug.Log("Not running ads!");
			doAfterAd();
		}
    }

	/// <summary>
	/// With no internet it returns false and leaves the counter alone. Below the threshold it
	/// counts this level and returns false: for example, with levelsBeforeAd 3 and a counter of 1
	/// it returns false and the counter becomes 2. At or past the threshold an ad shows if either
	/// handler has one, and only then does the counter go back to zero, so each later call checks
	/// again.
	/// </summary>
	bool ShouldRunAds()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("ShouldRunAds: no internet");
			return false;
		}

		if(LoadNextLevel.lvlsPlayedSinceAd < GameParameters.levelsBeforeAd)
		{
			int need = GameParameters.levelsBeforeAd;
			Debug.Log("Don't run ad, only played " + LoadNextLevel.lvlsPlayedSinceAd + " since last ad, need: " + need);
			LoadNextLevel.lvlsPlayedSinceAd++;
			return false;
		}
		else
		{

		bool adShown = YerdyHandler.Instance.IsMessageAvailable() || InterstitialHandler.Instance.ShouldShowAds();
		if(adShown)
			LoadNextLevel.lvlsPlayedSinceAd = 0;

		return adShown;
		}
	}

    public void RecalibrateClicked()
    {
        // The gun is recalibrated when OK is pressed, using the pose the player holds the device
        // in at that moment.
        ObjectBroker.Get<Dialog>().ShowOk("Recalibrate", "Hold Device to desired position and hit OK", "OK", delegate()
        {
            ObjectBroker.Get<Gun>().ReCalibrate();
        });
    }

    public void ShowPromptRecal()
    {
        // Changes the button only when its active state differs.
        if(!promptRecalibButton.active)
            NGUITools.SetActive(promptRecalibButton, true);
    }

    public void HidePromptRecal()
    {
        if (promptRecalibButton.active)
            NGUITools.SetActive(promptRecalibButton, false);
    }

    IEnumerator WaitToEnable()
    {
        // Uses realtimeSinceStartup, so the wait ignores the time scale; it checks at the end of
        // each frame until waitToInit has passed.
        float start = Time.realtimeSinceStartup;
        while ((Time.realtimeSinceStartup - start) < waitToInit)
        {
            yield return new WaitForEndOfFrame();
        }

        initialized = true;
    }

    public void ShowPause()
    {
        NGUITools.SetActive(pauseMenu, true);

        //so it fills the screen
        pauseMenuBG.transform.localScale = new Vector3(2000, 2000, 1);       

        pauseMenuTween.Play(true);
        KittensGameController.PauseTimeScale();
  
        //in case it was pending for hide, make sure we don't call it        
        pauseMenuTween.callWhenFinished = string.Empty;
    }

    /// <summary>
    /// Does nothing outside play or while focus is already active. The first time, it asks for
    /// confirmation; Yes stores ExplainedFocus and calls Focus again, which then gets past the
    /// check. With no Focusin left it records an origin such as level name plus "EliteRanOut" and
    /// opens the store.
    /// </summary>
    public void Focus()
    {                
        if (!controller.inGame || controller.isFocusing)
            return;
        
        if (!KeychainPrefs.HasKey("ExplainedFocus"))
        {
            ObjectBroker.Get<Dialog>().ShowYesNo("Katnip", "This tasty treat enhances your senses, slowing down time! Would you like to use a Katnip now?", "Yes", "No", delegate()
            {
                KeychainPrefs.SetInt("ExplainedFocus", 1);
                Focus();
            });
            return;
        }
        
        if (InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Focusin) <= 0)
        {
            InAppPurchase.directOrigin = levelDetails.name + (levelDetails.isElite ? "Elite" : "Normal") + "RanOut";
            DoShowStore();
            return;
        }

        controller.Focus();
    }

    public void GunEnabeld()
    {
        focusinButton.SetActive(true);
    }

    /// <summary>
    /// Time stays paused until the reverse tween finishes and calls PauseHidden on this object,
    /// which restores the time scale and hides the menu.
    /// </summary>
    public void HidePause()
    {
        pauseMenuTween.Play(false);
        pauseMenuTween.eventReceiver = gameObject;
        pauseMenuTween.callWhenFinished = "PauseHidden";
    }

    public void PauseHidden()
    {
        KittensGameController.ResetTimeScale();
        NGUITools.SetActive(pauseMenu, false);        
        pauseMenuBG.transform.localScale = Vector3.zero;
    }

	/// <summary>
	/// A forced bubble can overlap a running one, and whichever finishes first clears
	/// captionVOPlaying. With lookupVO the first matching substring, checked in the order listed,
	/// picks the caption voice, with voKillDog as the fallback. The bubble stays up for the tween's
	/// duration plus 3 s when forced or plus 1 s otherwise; a 0.5 s tween shows for 1.5 s.
	/// </summary>
	public IEnumerator PlaySpeechBubble(string s, bool lookupVO = false, bool forcePlay = false)
	{		
		if(captionVOPlaying && !forcePlay)
			yield break;

		captionVOPlaying = true;

		yield return new WaitForSeconds(.5f);

		if(lookupVO)
		{
			if(s.Contains("Ruff"))
				SoundList.PlaySound(SoundList.voCaption1);
			else if(s.Contains("DEAD"))
				SoundList.PlaySound(SoundList.voCaption2);
			else if(s.Contains("astrophic"))
				SoundList.PlaySound(SoundList.voCaption3);
			else if(s.Contains("Bone"))
				SoundList.PlaySound(SoundList.voCaption4);
			else if(s.Contains("tongue"))
				SoundList.PlaySound(SoundList.voCaption5);
			else if(s.Contains("Pawsome"))
				SoundList.PlaySound(SoundList.voCaption6);
			else if(s.Contains("Money"))
				SoundList.PlaySound(SoundList.voCaption7);
			else
				SoundList.PlaySound(SoundList.voKillDog);
		}

		speechBubbleText.text = s;
		speechBubbleTween.Play(true);

        if (forcePlay)
            yield return new WaitForSeconds(speechBubbleTween.duration + 3f);
        else
		    yield return new WaitForSeconds(speechBubbleTween.duration + 1f);

		speechBubbleTween.Play(false);

		captionVOPlaying = false;
	}

    public void ShotFired()
    {
        if (bulletCasingPrefab != null)
        {
            // The casing gets a random z rotation between 340 and 365 degrees, is parented to the
            // spawn point and set to unit scale.
            GameObject spawned = Instantiate(bulletCasingPrefab, bulletSpawnPoint.position, Quaternion.Euler(new Vector3(0, 0, RandomUtil.Rnd(340f, 365f)))) as GameObject;
            spawned.transform.parent = bulletSpawnPoint.transform;
            spawned.transform.localScale = Vector3.one;
        }

        UpdateDailyBullets();
    }

    /// <summary>
    /// Matches the sliders to shotsRemaining. At 2, bullet3 empties and the other two empty and
    /// refill over the gun's reload time; at 1 only bullet1 refills; at 0 all three empty. Any
    /// other count leaves them as they are.
    /// </summary>
    void UpdateDailyBullets()
    {
        if (controller.dailyRewardTarget)
        {
            if (DailyRewardManager.instance.shotsRemaining == 2)
            {
                dailyRewardBullet3.Empty();
                dailyRewardBullet2.EmptyAndRefill(gun.equippedGun.reloadTime);
                dailyRewardBullet1.EmptyAndRefill(gun.equippedGun.reloadTime);
            }
            else if (DailyRewardManager.instance.shotsRemaining == 1)
            {
                dailyRewardBullet3.Empty();
                dailyRewardBullet2.Empty();
                dailyRewardBullet1.EmptyAndRefill(gun.equippedGun.reloadTime);
            }
            else if (DailyRewardManager.instance.shotsRemaining == 0)
            {
                dailyRewardBullet3.Empty();
                dailyRewardBullet2.Empty();
                dailyRewardBullet1.Empty();
            }
        }
    }

    public void ShowStore()
    {
        StatsTracking.logEvent("GameOver", "ButtonClicked", "NeedHelp");
        // The origin string ends in "GameOver", which sets these purchases apart from the "RanOut"
        // origin set in Focus.
        InAppPurchase.directOrigin = levelDetails.name + (levelDetails.isElite ? "Elite" : "Normal") + "GameOver";
        DoShowStore();
    }

    public void DoShowStore()
    {
        AddStorePanel();
        // Builds a new store panel on every call and sets pauseWhenShown before Show runs.
        storePanel.GetComponent<ProductPanel>().pauseWhenShown = true;
        storePanel.GetComponent<ProductPanel>().Show();
    }

    public void ShowTutorial()
    {        
        tutorial.Show(null);
    }

    public void ShowTutorialPaused()
    {
        StartCoroutine(ShowTutorialPausedDelayed());
    }

    IEnumerator ShowTutorialPausedDelayed()
    {
        // The wait happens before time is paused, because a scaled WaitForSeconds would never
        // finish once the time scale is zero.
        yield return new WaitForSeconds(1.5f);
        KittensGameController.PauseTimeScale();
        tutorial.Show(TutorialFinished);
    }

    /// <summary>
    /// Restores the time scale first, then starts the game and countdown in the same way as
    /// PlayClicked's normal path.
    /// </summary>
    public void TutorialFinished()
    {
        UnPause();        
        controller.StartGame();
        StartGameCountdown(delegate() { controller.StartAferCountDown(); });
    }

    public void UnPause()
    {
        // Restores the controller's stored time scale, which need not be 1.
        Time.timeScale = KittensGameController.timeScale;
    }

	public void HideHUD()
	{
		hudPanel.SetActive(false);
	}

    public void StartSlowMoCountdown()
    {
        slowMoCountdown.StartCountdown(GameConfig.slowMoDuration);       
    }

    public void StartGameCountdown(System.Action onCountdownDone)
    {
        Debug.Log("Start Game Countdown, level details: " + levelDetails.name + ", cinematic to play: " + levelDetails.playCinematicAtStart);

        // Any positive value switches the music loop, but only value 2 with its key not yet stored
        // plays the cinematic. The key is stored first, so the movie plays once, and the countdown
        // starts in every case.
        if(levelDetails.playCinematicAtStart > 0)
        {
            SoundManager.instance.SwitchToLoop2();
            Debug.Log("Play Cinematic At Start found: " + levelDetails.playCinematicAtStart);
            if (levelDetails.playCinematicAtStart == 2 && !KeychainPrefs.HasKey(Videos.cinVideo2Key))
            {
                playingCinematic = true;
                KeychainPrefs.SetInt(Videos.cinVideo2Key, 1);
                Debug.Log("PLAYING CINEMATIC: " + Videos.cinematic2Name);
                Handheld.PlayFullScreenMovie(Videos.cinematic2Name + ".mp4");
            }
        }
        
        StartCoroutine(GameCountdown(onCountdownDone));
    }

    /// <summary>
    /// Four one-second steps ("3", "2", "1", "Go!") take four seconds of scaled time; after that
    /// the label is hidden and the callback, if there is one, runs.
    /// </summary>
    public IEnumerator GameCountdown(System.Action onCountdownDone)
    {
        startCountdown.text = "3";
        startCountdown.enabled = true;
        yield return new WaitForSeconds(1f);
        startCountdown.text = "2";
        yield return new WaitForSeconds(1f);
        startCountdown.text = "1";
        yield return new WaitForSeconds(1f);
        startCountdown.text = "Go!";
        yield return new WaitForSeconds(1f);
        startCountdown.text = string.Empty;
        startCountdown.enabled = false;

        if (onCountdownDone != null)
            onCountdownDone();
    }

    void OnApplicationPause(bool pause)
    {
        // On resuming during play the pause menu opens, unless the cinematic flag has been set.
        if(pause == false && controller != null && controller.inGame && !playingCinematic)
            ShowPause();
    }

    public void OfferWallClicked()
    {
        ObjectBroker.Get<OfferwallDialog>().Show();
    }
}
