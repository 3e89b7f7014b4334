using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu : MonoBehaviour {	
    #region Public Variables
    // Public Variables
    public GameObject[] hideWhenMenuUp;
	public delegate void GenericCallback();
	
	private List<UIWidget> hiddenWidgets = new List<UIWidget>();
	private List<bool> hiddenWidgetStates = new List<bool>();
	private List<UITweener> hiddenWidgetTweens = new List<UITweener>();
	private List<bool> hiddenWidgetTweenStates = new List<bool>();

    private bool firstStart = true;
	
	public UITweener pauseGameOverPanel;
	public UITweener mainMenuPanel;
    public UITweener headerPanel;
    public UITweener headerPanel2;
    public UITweener headerPanel3;
	public WeaponLevelDialog weaponLevelDialog;
	public PlayerLevelDialog playerlevelDialog;
    public OptionsPanel optionsPanel;
	public FBGiftingPanel giftingPanel;
	public FBGiftingPanel fbGiftingPanel;

    #endregion

    #region Private Variables
    
    // Private Variables
	private bool mainMenuActive = false;
	private bool pauseGameOverActive = false;
	public GameObject pauseMenuRoot;
	public GameObject mainMenuRoot;
	public UIButton pauseButton;
	public UILabel pauseTitle;
    public GameObject trophiesButton;   // yes/no trophies
    public GameObject smallPlayButton;
    public UIButton bigPlayButton;
    public GameObject toggleMissionsButton;
    public UILabel toggleMissionsLabel;
	public UIButton restartButton;
	public UIButton quitButton;
	public UIButton startButton;
	public UILabel title;
	private UILabel startButtonLabel;
	
	private bool runGameOverAds = false;
    private string menuOpenSound = "Sounds/GUI/SndGUI_slide2";
    private string menuCloseSound = "Sounds/GUI/SndGUI_slide2";

    // game over stuff, stuff
    public GameObject gameOverSpecificStuff;
    public UILabel gameOverScoreLabel;
    public UILabel scoreLabel;
    public TweenScale gameOverNewHScore;

    // Paused on Start if Save Game Found
    public static Menu instance = null;
    public bool isPausedOnStart = false;
    public bool isInGame = false;
    public IAPPanel iapPanel;

    public UIPanel fpsPanel;

    public SpinXTimes startButtonSpin;
	public TweenPosition startButtonTween;

    // mission stuff
    public GameObject missionsBgBlocker;
    public GameObject missionsCloseButton;
    public GameObject missionsContinueButton;
    public GameObject actualMissionDisplays;
    public GameObject playButtonDisplay;
    public MainMenuMission mission1;
    public MainMenuMission mission2;
    public MainMenuMission mission3;

    // off of weapons ui
    public CameraShake pauseGameOverShake;
    public CameraShake levelUpShake;
    public NextUnlockManager nextUnlock;
    public GameObject unlockNextButton;
    public UILabel unlockNowLabel;
    public GameObject infoButton;

    // off of hud
    public UILabel buyCoinsButtonLabel;

    public event GenericCallback OnGameStart;

    // for endless running
    public float distAtStart = 0.0f;

    // sharing
    public GameObject fbShareButton;

    public GameObject setFocusOnPause;
    public GameObject setFocusOnGameOverMissions;
    public GameObject setFocusOnGameOverNoMissions;
    private int prevHighScore;

    private bool levelUpPlaying = false;
    public TweenPosition tweenTop;
    public TweenPosition tweenBottom;
    public TweenScale tweenMissions;

    public PanelSlider[] panelSliders;        

    #endregion
    
    #region Static OnPause/OnUnPause
    // Static onPause and onUnPause actions, for HudBottomPanel toggling
    public static System.Action OnPauseListener = delegate() {};
	public static System.Action OnUnPauseListener = delegate() {};
	
	#endregion
	
	#region Is First Start

	public bool IsFirstStart()
	{
		return firstStart;
	}
	
	#endregion
	
	#region Sound Methods
	
	public void PlayLevelMenuOpen()
	{
		SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_mission_open", audio, false);
	}
	
	public void PlayLevelMenuClose()
	{
		SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_mission_close", audio, false);
	}
	#endregion

	#region Awake
	
	void Awake() {
		instance = this;
		startButtonLabel = startButton.GetComponentInChildren<UILabel>();
        mainMenuActive = true;

        StartCoroutine(TurnHudOnOff());

        SetInMenuHudActive( false );
    }

    
    IEnumerator TurnHudOnOff()
    {
        EnableHud(true);
        yield return new WaitForEndOfFrame();
        EnableHud(false);
    }
    #endregion

    #region Start
    
    void Start () {
        Debug.Log("MENU START, DEACTIVATE BEAR MOVEMENT");
        EnemyManager.instance.pauseBearMovement = true;

        iapPanel.gameObject.SetActiveRecursively( false );

        prevHighScore = GameController.instance.scoreBestEver;

        if (buyCoinsButtonLabel != null && GameParameters.offersOverrideIAP == GameParameters.BucksSrc.OFFERS_CHEAP)
        {
            buyCoinsButtonLabel.text = "Earn coins";
        }

		if ( SaveGame.instance.IsSavedGamePending() )
		{
			Debug.Log ("Save game found, show pause");
			NGUITools.SetActive (pauseMenuRoot, true);
			NGUITools.SetActive (mainMenuRoot, false);
	        ShowPauseGameOver (false);
	        GameController.ResetTimeScale();
	        GameController.instance.isGameOverState = true;
			SaveGame.instance.Load( true );
			mainMenuActive = false;            
			this.isPausedOnStart = true;
            StartCoroutine(DelayAllowContinue());
		}
		else
		{
			NGUITools.SetActive (pauseMenuRoot, false);
	        StartCoroutine("DelayMainMenu", 0.5f);			
		}

        NextUnlockManager.instance.RetroactiveBearUnlockCheck();

        if ( firstStart )
		{				
			TapjoyPlugin.GetTapPoints();
		}
    }
    #endregion

    IEnumerator DelayAllowContinue()
    {
        yield return new WaitForSeconds( 0.2f );

        UICamera.selectedObject = setFocusOnPause;
    }

	IEnumerator DelayMainMenu( float delayTime )
	{
		yield return new WaitForSeconds( delayTime );
		ShowMainMenu();
	}
	
	IEnumerator OnApplicationPause(bool paused) 
	{
        if ( null == Singleton<LoadingScript>.GetInstance )
        {   
            // The loading script went missing: recover by reloading the load scene.
            Application.LoadLevel("LoadScene");
        } 
		
		if (IAPPanel.instance != null && IAPPanel.instance.gameObject.active || WeaponLevelDialog.instance.isActive || (GameController.instance && GameController.instance.isGameOverState))
		{
			yield break;
		}
		      
		if (!paused && !firstStart && Time.timeScale != 0.0f)
	    {
			PauseClicked();
		}

		if (!paused)
		{
			// Check for ads on coming back to the app, in case it comes back in the middle of a game.
			const int waitFrames = 2;
			for(int frame = 0; frame < waitFrames; ++frame)
			{
				yield return null;
			}
			
			if (YerdyHandler.Instance.IsMessageAvailable())
			{
				Singleton<LoadingScript>.GetInstance.RunAds( false );
			}
		}
	}
    #region General Pause Menu

    // Called when we want to pause the game.
    public void PauseClicked()
    {
        ShowPauseGameOver(false);
    }

    // Called when player wants to quite the game from the pause menu.
    public void QuitClicked()
    {
		Dialog.Instance.ShowYesNo("Quit?", "Do you really want to save progress and quit?", "Yes", "No", Quit);
    }

    public void Quit()
    {
        Debug.Log("QUITTING");

		MissionManager.Singleton.SaveActiveMissionsProgress();
        SaveGame.instance.Save(!GameController.instance.isGameOverState);
		KeychainPrefs.ExitBatchMode();
		KeychainPrefs.Save();
        
        #if UNITY_EDITOR        
        #else
        Application.Quit();
        #endif
    }

    // Called when player wants to restart the game from the pause menu.
    public void RestartClicked()
    {
		Dialog.Instance.ShowYesNo("Restart?", "All progress will  be lost", "Yes", "No", Restart);
    }

    public void Restart()
    {
        MissionManager.Singleton.ResetPerGameMissions();
		KeychainPrefs.Save();
		GameController.ResetTimeScale();
        GameController.instance.ResetGameStats();
        Truck.instance.Reset();
        DoPlay();
    }
    #endregion
	
	#region Hud Buttons
	
	void CoinsClicked()
	{     
        if (GameParameters.offersOverrideIAP == GameParameters.BucksSrc.IAP)
        {
            IAPPanel.instance.Show();
        }
        else
        {       
            BrinerexOfferwallManager.instance.ShowOffers();
        }		
	}
	
	#endregion

	#region Menu Hidden/Shown Methods
	
	void MenuShown(bool firstRun=false)
	{
		if (!firstRun)
		{
			hiddenWidgets.Clear();
			hiddenWidgetStates.Clear();
			hiddenWidgetTweens.Clear();
			hiddenWidgetTweenStates.Clear();
            foreach (GameObject bottomPanel in hideWhenMenuUp)
			{
                UIWidget[] widgets = bottomPanel.GetComponentsInChildren<UIWidget>();
                UITweener[] tweens = bottomPanel.GetComponentsInChildren<UITweener>();
				hiddenWidgets.AddRange(widgets);
				hiddenWidgetTweens.AddRange(tweens);
				for (int i = 0; i < widgets.Length; i++)
				{
					hiddenWidgetStates.Add(widgets[i].enabled);
					widgets[i].enabled = false;
				}
				
				// also disable any tweeners that are on the widgets
				for (int i = 0; i < tweens.Length; i++)
				{
					hiddenWidgetTweenStates.Add(tweens[i].enabled);
					tweens[i].enabled = false;
				}
			}
		}
		else
		{
			EnableHud(false);
		}
        SetInMenuHudActive( false );
	}

    private void EnableHud( bool enabled )
    {
        foreach (GameObject bottomPanel in hideWhenMenuUp)
		{
            NGUITools.SetActive( bottomPanel , enabled );
        }
    }
	
	void MenuHidden()
	{
        for (int i = 0; i < hiddenWidgets.Count; i++)
		{
			hiddenWidgets[i].enabled = hiddenWidgetStates[i];
		}

		for (int i = 0; i < hiddenWidgetTweens.Count; i++)
		{
			hiddenWidgetTweens[i].enabled = hiddenWidgetTweenStates[i];
		}

        foreach (GameObject bottomPanel in hideWhenMenuUp)
		{
            NGUITools.SetActive( bottomPanel , true );
		}

        if (Hud.instance != null)
        {
            Hud.instance.OnShown();
        }

        NGUITools.SetActive( mainMenuRoot , false );
	}
	
	#endregion
		
	#region ShowMainMenu

	public void ShowMainMenu()
	{	
		MenuShown();
		
		NGUITools.SetActive( mainMenuRoot , true );
		NGUITools.SetActive( pauseMenuRoot , false );
		
		mainMenuActive = true;
		mainMenuPanel.eventReceiver = null;
		mainMenuPanel.callWhenFinished = string.Empty;
		mainMenuPanel.Reset();
		mainMenuPanel.Play(true);
		
		startButtonTween.Play(true);

        SetInMenuHudActive( false );
	}

    private void SetInMenuHudActive( bool enable )
    {
        NGUITools.SetActive( headerPanel.gameObject , enable );
        NGUITools.SetActive( headerPanel2.gameObject , enable );
        NGUITools.SetActive( headerPanel3.gameObject , enable );
    }
    #endregion
    
    void OnEnable()
    {
        
    }

    #region ShowPauseGameOver
    // returns the tween duration
    public float ShowPauseGameOver(bool isGameOver, int score = -1)
    {
		KeychainPrefs.ExitBatchMode();
		MissionManager.Singleton.SaveActiveMissionsProgress();
        
        if (SoundManager.instance.MusicEnabled())
        {
            SoundManager.instance.PlaySoundFromResources(this.menuOpenSound, false, 0.4f);
        }

        if (Hud.instance != null)
        {
            Hud.instance.HideAllToolboxes();
            Hud.instance.ShowPauseBG(true);
        }

        if (SocialManager.instance != null && FBGiftingManager.instance != null)
        {
            CheckForRequests();
        }

        this.isInGame = false;      // reset this guy out here when we aren't playing, so the android back button knows
        GrenadeManager.instance.EnableSounds(false);

        SetInMenuHudActive( true );

        NGUITools.SetActive( this.pauseButton.gameObject , false );

        this.pauseGameOverActive = true;

        this.nextUnlock.UpdateValues();
        this.UpdateNextLevelUnlockPrice();

        if ( false == isGameOver )
        {
            // Only pause if game is running.
            GameController.PauseTimeScale();
        } 
        else
        {
            Hud.instance.HideHudBottom();
        }

        if (this.scoreLabel != null && GameController.instance != null)
        {
            this.scoreLabel.text = GameController.instance.score.ToString();
        }

        Menu.OnPauseListener();

        this.iapPanel.gameObject.SetActiveRecursively( false );
        
        NGUITools.SetActive( pauseMenuRoot , true );
		pauseGameOverPanel.eventReceiver = null;
		pauseGameOverPanel.callWhenFinished = string.Empty;
        pauseGameOverPanel.Play( true );

		if ( false == isGameOver )
		{
			KeychainPrefs.Save();
				
			UICamera.selectedObject = setFocusOnPause;
            NGUITools.SetActive( unlockNextButton , false );
            NGUITools.SetActive( infoButton , false );

            MissionManager.Singleton.RefreshMissionsNoDelay( mission1, mission2, mission3 );

			NGUITools.SetActive( gameOverSpecificStuff , false );
            NGUITools.SetActive( trophiesButton , false );
            NGUITools.SetActive( smallPlayButton , true );
            NGUITools.SetActive( fbShareButton , false );

            pauseTitle.enabled = true;
            actualMissionDisplays.SetActiveRecursively( true );
            missionsBgBlocker.SetActiveRecursively( false );
            missionsCloseButton.SetActiveRecursively( false );
            missionsContinueButton.SetActiveRecursively( false );
            playButtonDisplay.SetActiveRecursively( false );
            playButtonDisplay.GetComponent<WorldSelectPanel>().Hide();
        }	
		else
		{	
            NGUITools.SetActive( gameOverSpecificStuff , true );
            NGUITools.SetActive( unlockNextButton , true );
            NGUITools.SetActive( infoButton , true );

            NGUITools.SetActive( bigPlayButton.gameObject , false );

            bool someMissionFinished = MissionManager.Singleton.SomeMissionFinished();
            if (someMissionFinished)
            {
                UICamera.selectedObject = setFocusOnGameOverMissions;
                actualMissionDisplays.SetActiveRecursively( true );
                playButtonDisplay.SetActiveRecursively( false );
                playButtonDisplay.GetComponent<WorldSelectPanel>().Hide();
                MissionManager.Singleton.RefreshMissions( mission1, mission2, mission3 );
                NGUITools.SetActive( toggleMissionsButton , false );
                NGUITools.SetActive( missionsContinueButton , false );
                missionsCloseButton.SetActiveRecursively( false );
                StartCoroutine(EnablePlayButtonsAfterMissions());
            }
            else
            {            
                UICamera.selectedObject = setFocusOnGameOverNoMissions;
                toggleMissionsLabel.text = "SHOW MISSIONS";
                actualMissionDisplays.SetActiveRecursively( false );
                playButtonDisplay.SetActiveRecursively( true );
                playButtonDisplay.GetComponent<WorldSelectPanel>().Show();
            }

            // always run the ads check when ending the game
            this.runGameOverAds	= true;

            if ("Google" == GameConstants.app_platform)
            {                
                // don't show trophies if this is an android build, b/c unknown if Google Play is installed on the user's device
                NGUITools.SetActive( trophiesButton , false );
            }
            else
            {                
                NGUITools.SetActive( trophiesButton , true );
            }

            NGUITools.SetActive( smallPlayButton , false );

            if (prevHighScore < score)
            {       
                this.gameOverScoreLabel.text = "BEST SCORE  [FF0000]" + GameController.instance.scoreBestEver.ToString();
                this.gameOverNewHScore.Play(true);
                NGUITools.SetActive( fbShareButton , true );
            }
            else
            {   
                this.gameOverScoreLabel.text = "BEST SCORE  [FFEE00]" + GameController.instance.scoreBestEver.ToString();
                NGUITools.SetActive( this.gameOverNewHScore.gameObject , false );
                NGUITools.SetActive( fbShareButton , true );
            }

            if (GameParameters.hideAllFB == 1)
            { 
                NGUITools.SetActive( fbShareButton , false );
            }

            prevHighScore = GameController.instance.scoreBestEver;

            pauseTitle.enabled = false;
        }
        

        return (0.0f);
    }
    #endregion

	#region Options/Share/Gift/Mission Clicks

	public void OptionsClicked()
	{
        optionsPanel.Show();
    }

	public void ShareClicked()
	{
		SocialManager.instance.ShareHighScore( prevHighScore );
	}

	public void RequestClicked()
	{
		SocialManager.instance.RequestGemsFromFriends();
	}
    
    public void CheckForRequests()
    {
        SocialManager.instance.CheckForRequests();
    }

    public void UpdateNextLevelUnlockPrice()
    {
        unlockNowLabel.text = this.GetUnlockCost().ToString();
    }

    IEnumerator EnablePlayButtonsAfterMissions()
    {
        yield return new WaitForSeconds( 0.2f );
        while (MissionManager.Singleton.missionsAnimating)
        {
            yield return new WaitForSeconds( 0.2f );
        }

        NGUITools.SetActive(toggleMissionsButton , true );
        NGUITools.SetActive(missionsContinueButton  , true );
        NGUITools.SetActive(missionsCloseButton , true );
        MissionManager.Singleton.ResetPerGameMissions();
    }
    #endregion

    #region Play

    // Called when player click the Play button to start the game.
	public void PlayClicked()
    {
		if (playButtonEnabled)
		{
			playButtonEnabled = false;
			
			SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_start", false);
			startButtonSpin.StartSpin(SpinDone);
        	MissionManager.Singleton.BroadcastMessage("OnGameStart");
		}
    }
	
	void SpinDone()
	{
		startButtonTween.Play(false);
		StartCoroutine(HideStartButton());
	}
	
	IEnumerator HideStartButton()
	{
		yield return new WaitForSeconds(0.4f);
		DoPlay();
		yield return new WaitForSeconds(1.4f);
		playButtonEnabled = true;
	}
	
	public void DoPlayAfterAd()
	{
		DoPlay(true);
	}

    public void DoPlay()
    {
		DoPlay(false);
	}
	
	public void DoPlay(bool alreadyPlayedAd)
	{		
		if (firstStart || runGameOverAds)
		{
			CoinsStatTracker.instance.StartTracking();
		}
		
		if (this.runGameOverAds && !alreadyPlayedAd && ShouldRunAds())
        {
            // show ads when user has exceeded our limit
			this.runGameOverAds = false;
			
			Singleton<LoadingScript>.GetInstance.Display(true);
			LoadingPanel.instance.OnLoadingFinish = DoPlayAfterAd;
			Singleton<LoadingScript>.GetInstance.RunAds(true);
			
			return;
		}

		LoadingPanel.instance.OnLoadingFinish = null;
		
		this.firstStart = false;
		this.runGameOverAds = false;
		
        SetInMenuHudActive( false );
		
		if (mainMenuActive)
		{	
			mainMenuPanel.eventReceiver = gameObject;
			mainMenuPanel.callWhenFinished = "AnimationOutComplete";
			mainMenuPanel.Play(false);
			mainMenuActive = false;
		}
		else if (pauseGameOverActive)
		{		
			pauseGameOverPanel.eventReceiver = gameObject;
			pauseGameOverPanel.callWhenFinished = "AnimationOutComplete";
			pauseGameOverPanel.Play(false);
			pauseGameOverActive = false;
		}

        SoundManager.instance.PlaySoundFromResources(this.menuCloseSound, false, 0.4f);
        
        
        GameController.instance.ContinuePressed();
		
		NGUITools.SetActive( fpsPanel.gameObject , false );

        NGUITools.SetActive( pauseButton.gameObject , true );
		if (Hud.instance != null)
		{
			Hud.instance.ShowPauseBG(false);
		}
        this.distAtStart = Truck.instance.transform.position.x;
		
		KeychainPrefs.EnterBatchMode();
	}

    void AnimationOutComplete()
    {
        isPausedOnStart = false;
        GameController.ResetTimeScale();
        MenuHidden();
        Menu.OnUnPauseListener();
        isInGame = true;
        GrenadeManager.instance.EnableSounds(true);
        if (EnemyManager.instance != null)
        {
            EnemyManager.instance.pauseBearSpawning = false;
        }
        
        Singleton<LoadingScript>.GetInstance.continueLoading = true;
        
        NGUITools.SetActive( this.pauseMenuRoot , false );

        if (Hud.instance != null)
        {
            Hud.instance.ShowPauseBG(false);

            GrenadeManager.instance.CheckPowerups();
            if (GameController.instance.justHadGameOver)
            {
                MissionManager.Singleton.ResetPerGameMissions();
                Hud.instance.LeftToolBoxTapped(GrenadeManager.instance.currentWeapon, true);
                GameController.instance.justHadGameOver = false;
            }
        }
		Truck.instance.ResetDistance();
		
		StartCoroutine(DelayRetroactiveCheck());
		
		if (OnGameStart != null)
		{
            OnGameStart();
		}
	}	
	
	IEnumerator DelayRetroactiveCheck()
	{
		yield return new WaitForSeconds( 1.0f );
        NextUnlockManager.instance.RetroactiveGemCheck();
	}
	#endregion
	int GetUnlockCost()
	{
		BearOutfits.OutfitDetails nextOutfit = NextUnlockManager.instance.GetNextBear();
		
		if ( null == nextOutfit )
		{
			// No next bear: everything is unlocked
			return 0;
		}
        return nextOutfit.rubyPrice;
    }

    public void UnlockNow()
    {
        if (this.levelUpPlaying)
        {
            return;
        }
        BearOutfits.OutfitDetails outfit = NextUnlockManager.instance.GetNextBear();

		if ( null == outfit )
		{
			return;
		}
		
		long rubyCount = InventoryManager.GetConsumableCount( InventoryManager.ComsumableType.Bucks );
		
		if ( rubyCount < outfit.rubyPrice )
		{			
			IAPPanel.rubyInstance.Show();
			return;
		}
		
		string title = "Unlock next bear for " + outfit.rubyPrice.ToString() + " rubies?";
		if (outfit.rubyPrice == 1)
		{
			title = "Unlock next bear for 1 ruby?";
		}
	
		Dialog.Instance.ShowYesNo("Unlock Next Bear?", title, "YES", "NO", () =>
		{			
			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, -outfit.rubyPrice, InventoryManager.TransactionType.Spent, true);	
			Yerdy.PurchasedItem("UnlockBear" + outfit.name, YerdyHandler.CurrencyDict(outfit.rubyPrice, 0), false);
				
	        BearOutfits.PurchaseOutfit(outfit);
			EnemyManager.instance.SetNewlyUnlocked(outfit);
			
			nextUnlock.UpdateValues();
			UpdateNextLevelUnlockPrice();
		});
    }
	
	bool ShouldRunAds()
	{
		return YerdyHandler.Instance.IsMessageAvailable() || InterstitialHandler.Instance.ShouldShowAds();
	}

	#region Weapon Level Dialog

	public bool ShowWeaponLevelDialog(GrenadeManager.GrenadeType weaponType, bool onLevelUp, bool fromInfo = false)
	{
		return weaponLevelDialog.ShowWeaponDialog(weaponType, onLevelUp, fromInfo);
	}
	
	#endregion

    IEnumerator AnimateLevelUp(int lvl, int cointAmt, System.Action okDelegate)
    {
        yield return new WaitForSeconds( tweenTop.duration );
        
        levelUpShake.QuickShake(1.0f);

        yield return new WaitForSeconds( 1.0f );

        float initDur = tweenMissions.duration;

        tweenMissions.duration = initDur / 2f;
        tweenTop.duration = initDur / 2f;
        tweenBottom.duration = initDur / 2f;

        tweenMissions.Play( false );
        tweenTop.Play( false );
        tweenBottom.Play( false );
        PlayLevelMenuOpen();

        yield return new WaitForSeconds( tweenTop.duration - 0.15f);

        playerlevelDialog.ShowLevelUpDialog(lvl, cointAmt, okDelegate);

        yield return new WaitForSeconds(0.5f);

        tweenMissions.duration = initDur;
        tweenTop.duration = initDur;
        tweenBottom.duration = initDur;

        NGUITools.SetActive(toggleMissionsButton, true);

        this.levelUpPlaying = false;
    }

	#region Player Level Dialog

	public void ShowPlayerLevelDialog(int lvl, int cointAmt, System.Action okDelegate)
	{
        this.levelUpPlaying = true;

        tweenMissions.Play( true );
        tweenTop.Play( true );
        tweenBottom.Play( true );
        PlayLevelMenuClose();

        StartCoroutine(AnimateLevelUp(lvl, cointAmt, okDelegate));
	}

	public void PlayerLevelDialogHidden()
	{
		
	}
	
	#endregion
    #region Update

    int waitFrames = 0;
    #region JustClosedIAP
    public void JustClosedIAP()
    {
        this.waitFrames = 5;
    }
    #endregion
    void Update()
    {
        if (this.waitFrames > 0)
        {
            --this.waitFrames;
            return;
        }

        if ( ( Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape) ) ||
                    ( Application.platform == RuntimePlatform.OSXEditor && Input.GetKey(KeyCode.B) ) )
        {
            this.waitFrames = 20;

            UtilScript.Log("BACK BUTTON PRESSED");

            if ( iapPanel.IsShowing() )
            {
                UtilScript.Log("BACK BUTTON - DISMISS IAP");
                iapPanel.Dismiss();
            }
            else if (weaponLevelDialog != null && weaponLevelDialog.isActive)
            {
                this.weaponLevelDialog.CloseOnBack();
            }
            else if (this.playerlevelDialog != null && this.playerlevelDialog.isActive)
            {
                this.playerlevelDialog.CloseOnBack();
            }
            else if ( Dialog.Instance.IsShowing() )
			{
                UtilScript.Log("BACK BUTTON - DISMISS GENERIC DIALOG");
				Dialog.Instance.Dismiss();
			}
            else
            {
                if (this.isInGame && Hud.instance != null)
                {
                    UtilScript.Log("BACK BUTTON - HIDE WEAPON MENU");
                    if (Hud.instance.leftToolBoxUp)
                    {
                        Hud.instance.HideLeftToolBox(true);
                        return;
                    }
                    else if (Hud.instance.rightToolBoxUp)
                    {
                        Hud.instance.HideRightToolBox(true);
                        return;
                    }
                }

                if (this.optionsPanel.IsShowing() )
                {
                    this.optionsPanel.CloseOnBack();
                }
                else if (this.giftingPanel.IsShowing() )
                {
                    this.giftingPanel.CloseOnBack();
                }
                else if (this.isInGame)
                {
                    UtilScript.Log("BACK BUTTON - PAUSE GAME");
                    PauseClicked();
                }
                else if (false == this.isInGame && false == GameController.instance.isGameOverState && 0.0f == Time.timeScale)
                {
                    UtilScript.Log("BACK BUTTON - RESUME");
                    this.DoPlay();
                }
                else if (Singleton<LoadingScript>.GetInstance.IsStartSplashActive() )
                {
                     UtilScript.Log("BACK BUTTON - STILL ON SPLASH");
                }
                else if (panelSliders[0].isIn)
                {
                    panelSliders[0].BringOut();
                    UtilScript.Log("BACK BUTTON - DISMISS MAIN MENU SLIDE PANEL");
                }
                else if (panelSliders[1].isIn)
                {
                    panelSliders[1].BringOut();
                    UtilScript.Log("BACK BUTTON - DISMISS MISSION PANEL");
                }
                else
                {
                    UtilScript.Log("BACK BUTTON - QUIT GAME");
                    Dialog.Instance.ShowYesNo("Quit Game?", "Do you really want to quit to home screen?", "Quit", "Cancel", Quit);
                }
            }
        }
    }
    #endregion

    private bool playButtonEnabled = true;
	
	public void HideMissions()
	{
        if (levelUpPlaying || MissionManager.Singleton.missionsAnimating)
        {
            return;
        }
		actualMissionDisplays.SetActiveRecursively(false);
		playButtonDisplay.SetActiveRecursively(true);
		playButtonDisplay.GetComponent<WorldSelectPanel>().Show();
		toggleMissionsLabel.text = "SHOW MISSIONS";
	}

    public void ShowMissions()
    {
        if (actualMissionDisplays.active)
        {
            HideMissions();
        }
        else
        {
            actualMissionDisplays.SetActiveRecursively(true);
            playButtonDisplay.SetActiveRecursively(false);
            playButtonDisplay.GetComponent<WorldSelectPanel>().Hide();
            UICamera.selectedObject = setFocusOnGameOverMissions;
        }
    }

    public bool IsPauseGameOverActive()
    {
        return pauseGameOverActive;
    }
}
