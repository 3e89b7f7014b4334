/*
 * Drives one level's card or detail view from a LevelDetails asset and the star and high-score
 * counts saved in KeychainPrefs. Refresh is the core method: it picks the normal or elite details,
 * fills the labels and target picture, and sets the star, completion and "new mission" widgets.
 * ViewLevel and PlayClicked handle taps. A level is locked while its previous level has zero saved
 * stars. Playing waits for a voice line, then hands off to LevelInfoPanel.PlayClicked, while the
 * LoadingAnimation and the game-over buttons are shown and hidden on real-time delays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelDetailDisplay : MonoBehaviour {

    public GameObject replaceWithPrefab;

    //	Closed stuff
    public UIWidget[] levelCompleteWidgets;
    /// <summary>
    /// Its tween is played only on a first finish, although Refresh always enables the widget.
    /// </summary>
    public UIWidget levelCompleteAnimateOnce;
    /// <summary>
    /// Runs an empty-and-refill animation on a first finish, shows full when the level already has
    /// stars, and is hidden otherwise.
    /// </summary>
    public RefillSlider levelCompleteSliderFill;
    /// <summary>
    /// Deactivated in Start and turned back on by DelayButtons two seconds after each Refresh.
    /// </summary>
    public GameObject[] gameOverButtons;

    /// <summary>
    /// Simple/elite completion markers; Refresh updates all four only when modeSimpleDone is
    /// assigned.
    /// </summary>
    public UISprite modeSimpleDone;
    public UISprite modeSimpleNotDone;
    public UISprite modeEliteDone;
    public UISprite modeEliteNotDone;
    public UISprite star1On;
    public UISprite star1Off;
    public UISprite star2On;
    public UISprite star2Off;
    public UISprite star3On;
    public UISprite star3Off;
    public UITexture targetTex;
    public UILabel targetNameLabel;
    public UILabel targetDescLabel;
    public UILabel targetBackStoryLabel;
    public UILabel levelConditionsLabel;
    public UILabel levelRewardLabel;
    public UILabel scoreLabel;
    public UILabel hScoreLabel;
    public UILabel hScoreLblLabel;
    public UILabel eliteLabel;
    /// <summary>
    /// Set through UseEliteMode; when true and elite details exist, Refresh shows and keys saved
    /// values on the elite variant.
    /// </summary>
    private bool useEliteMode;
    public UILabel lockedLabel;
    public UILabel newMissionLabel;
    public LevelDetails levelDetails;
    public LevelInfoPanel infoPanel;
    /// <summary>
    /// Resources path shown in place of the target picture while the level is locked.
    /// </summary>
    public string lockedDogImgPath = "LevelTargets/lockedDog";
    public int worldForCinematics = 1;
    private KittensGameController controller;
    private LoadingAnimation loading;
    public UILabel dailyRewardLabel;
    public GameObject dailyRewardVisual;
    public bool animateStars;
    public bool ignoreStars;
    public GameObject callTargetOnTap;
    public string callMethodOnTap;

    /// <summary>
    /// Optional tweens on this same object used to throb the current unplayed level; the position
    /// tween needs InitThrob first.
    /// </summary>
    private TweenScale throbTween;
    private TweenPosition throbTween2;
    /// <summary>
    /// Stays false until InitThrob has set the position tween's from/to, so an unset tween is never
    /// played or disabled.
    /// </summary>
    private bool throbInited;
    public GameObject retryButton;

    void Awake() {
        throbTween = GetComponent<TweenScale>();
        throbTween2 = GetComponent<TweenPosition>();
    }

    /// <summary>
    /// Sets the bob to go from the current local position to 15 units below it, so call it after
    /// the card is placed. It then refreshes so an unplayed current level starts throbbing at once.
    /// </summary>
    public void InitThrob() {
        if(throbTween2 != null) {
            throbTween2.from = transform.localPosition;
            throbTween2.to = transform.localPosition + new Vector3(0, -15, 0);
            throbInited = true;
            Refresh();
        }
    }

    // Use this for initialization
    void Start() {
        // When a replacement prefab is set, this instance asks the button pool for a level button
        // and destroys itself.
        if(replaceWithPrefab != null) {
            var old = ObjectBroker.Get<ButtonPool>().GetLevellButton(this);
            Destroy(gameObject);
        }
        loading = ObjectBroker.Get<LoadingAnimation>();
        controller = ObjectBroker.Get<KittensGameController>();
        // The loop below can run after Refresh has started DelayButtons, because that coroutine
        // turns the buttons on only after its two-second wait.
        Refresh();
        //If scene is not yet loaded, disable all the gameover buttons and re-enable after a delay
        foreach(var button in gameOverButtons) {
            button.SetActive(false);
        }
    }

    /// <summary>
    /// Lazily falls back to the LevelDetails registered with ObjectBroker when none was assigned.
    /// </summary>
    private LevelDetails GetLevelDetails() {
        if(levelDetails == null) {
            levelDetails = ObjectBroker.Get<LevelDetails>();
        }
        return levelDetails;
    }

    /// <summary>
    /// Locked levels get a dialog. An unowned required gun opens the buy panel. Otherwise the gun,
    /// if any, is equipped and the info panel opens for this level.
    /// </summary>
    public void ViewLevel() {
        Debug.Log("View level for " + levelDetails.name);
        if(!isLocked()) {
            //Equip and activate gun
            var required = GetRequiredGun();
            if(required != null && !required.isOwned()) {
                ObjectBroker.Get<WorldSelect>().ResetCameraSize();
                var gunPanel = ObjectBroker.Get<BuyGunPanel>();
                gunPanel.Show(required, levelDetails);
            } else {
                if(required != null) {
                    InventoryManager.instance.EquipItem(required, false);
                }
                ObjectBroker.Get<WorldSelect>().ResetCameraSize();
                var infoPanel = ObjectBroker.Get<LevelInfoPanel>();
                infoPanel.Show(levelDetails, true);
            }

        } else {
            ObjectBroker.Get<Dialog>().ShowOk("Locked", "Complete previous mission to unlock this one", "OK", null, true);
        }
    }

    /// <summary>
    /// May return null when the level names no gun; the log line is the only signal.
    /// </summary>
    private GunEquippable GetRequiredGun() {
        var required = levelDetails.GetRequiredGun();
        if(required == null) {
            Debug.Log("RequiredGun not found");
        }
        return required;
    }

    public void UseEliteMode(bool useElite) {
        useEliteMode = useElite;
    }

    /// <summary>
    /// Guards against repeated taps; nothing in this class clears it.
    /// </summary>
    bool playClicked;
    /// <summary>
    /// The wait before loading is the float that SoundList.PlaySound returns for the voice line;
    /// daily reward levels use a different line.
    /// </summary>
    public void PlayClicked() {
        if(playClicked) {
            return;
        }
        playClicked = true;
        var gun = GetRequiredGun();
        InventoryManager.instance.EquipItem(gun, false);
        Debug.Log("PLay clicked, elite mode: " + useEliteMode);
        LoadNextLevel.worldToOpen = levelDetails.world;
        if(loading != null) {
            loading.Play();
        }
        //Dont do any animation here since it WILL have looped 200 times by the time the scene loads

        if(ShowDailyReward()) {
            StartCoroutine(DelayPlay(SoundList.PlaySound(SoundList.voBirdStart)));
        } else {
            StartCoroutine(DelayPlay(SoundList.PlaySound(SoundList.voAssassinateButton)));
        }
    }

    /// <summary>
    /// Uses Time.realtimeSinceStartup, so the wait still passes when Time.timeScale is zero.
    /// </summary>
    IEnumerator DelayPlay(float w) {
        float start = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup < start + w) {
            yield return null;
        }

        // In game the spinner is dropped before the hand-off.
        if(ObjectBroker.Get<InGameHud>() != null && loading != null) {
            //In game => Remove the loading icon
            loading.Stop();
        }
        // LevelInfoPanel picks between the HUD and a scene load.
        infoPanel.PlayClicked(GetLevelDetails(), useEliteMode);
        //This inits the next level

        yield return null;
        // The four frames let the newly loaded scene become active before the spinner is removed.
        yield return null;
        yield return null;
        yield return null;
        if(loading != null) {
            loading.Stop(); //Remove the loading icon when the loaded scene is active
        }
    }

    /// <summary>
    /// Locked means the previous level has no saved stars. For example, Stars4Lvl for the previous
    /// key at 0 gives locked, and at 2 gives unlocked. A level with no previous level, or no
    /// details, is never locked.
    /// </summary>
    public bool isLocked() {
        if(GetLevelDetails() == null || GetLevelDetails().prevLevel == null) {
            return false;
        }
        var stars = KeychainPrefs.GetInt("Stars4Lvl" + GetLevelDetails().prevLevel.levelKey, 0);
        return stars == 0;
    }

    private bool ShowDailyReward() {
        return DailyRewardManager.instance != null &&
          DailyRewardManager.instance.IsDailyRewardLevel(levelDetails);
    }

    /// <summary>
    /// Returns true only when the "new mission" label was shown. The flags matter only at game
    /// over: isFirstFinish picks the refill and one-time animations, and eliteGameOver blocks the
    /// elite-unlocked flag.
    /// </summary>
    public bool Refresh(bool isGameOver = false, bool isFirstFinish = false, bool eliteGameOver = false) {
        if(GetLevelDetails() == null) {
            Debug.LogWarning("[LevelDetailDisplay]Level Details not set on level info panel");
            return false;
        }

        // The daily reward visual and label are toggled only when the visual is assigned.
        if(ShowDailyReward() && dailyRewardVisual != null) {
            //Show reward thingy here
            dailyRewardVisual.SetActive(true);
            dailyRewardLabel.enabled = true;
            //Make sure kitty is sitting
            var wa = dailyRewardVisual.GetComponentInChildren<UISpriteAnimation>();
            if(wa != null) {
                wa.Reset();
            }
        } else if(!ShowDailyReward() && dailyRewardVisual != null) {
            //! Daily Reward...
            dailyRewardVisual.SetActive(false);
            dailyRewardLabel.enabled = false;
        }

        LevelDetails toShow = levelDetails;
        if(modeEliteNotDone != null) {
            modeEliteNotDone.enabled = false;
        }
        // The completion markers always reflect the base level, even in elite mode. modeEliteDone
        // is written unchecked in this block, so it must be assigned whenever modeSimpleDone is.
        if(modeSimpleDone != null) {
            modeSimpleDone.enabled = levelDetails.IsCompleted();

            if(modeSimpleNotDone != null) {
                modeSimpleNotDone.enabled = !levelDetails.IsCompleted() && !isLocked();
            }

            if(levelDetails.eliteLevelDetails != null) {
                if(levelDetails.eliteLevelDetails.IsCompleted()) {
                    modeEliteDone.enabled = true;
                    if(modeEliteNotDone != null) {
                        modeEliteNotDone.enabled = false;
                    }
                } else {
                    modeEliteDone.enabled = false;
                    // The elite "not done" marker shows only once elite is available for this
                    // level.
                    if(levelDetails.IsEliteAvailable() && modeEliteNotDone != null) {
                        modeEliteNotDone.enabled = true;
                    }
                }
            } else {
                modeEliteDone.enabled = false;
                if(modeEliteNotDone != null) {
                    modeEliteNotDone.enabled = false;
                }
            }
        }


        // From here on, text and saved keys come from toShow, which is the elite variant when
        // elite mode is on.
        if(useEliteMode && toShow.eliteLevelDetails != null) {
            toShow = toShow.eliteLevelDetails;
        }

        // Flags the elite-unlocked dialog for the next load only on the first finish of a
        // non-elite level marked unlocksPreviousElites.
        if(!eliteGameOver && isGameOver && isFirstFinish && !toShow.isElite && toShow.unlocksPreviousElites) {
            LoadNextLevel.showEliteUnlockedDialog = true;
        }

        if(eliteLabel) {
            eliteLabel.enabled = useEliteMode;
        }
        if(targetTex) {
            if(isLocked()) {
                targetTex.mainTexture = Resources.Load(lockedDogImgPath, typeof(Texture2D)) as Texture2D;
            } else {
                targetTex.mainTexture = Resources.Load(toShow.targetPicturePath, typeof(Texture2D)) as Texture2D;
            }
        }

        //Classified / locked
        if(lockedLabel) {
            if(isLocked()) {
                lockedLabel.text = "CLASSIFIED";
            } else {
                lockedLabel.text = string.Empty;
            }
        }
        // A single space blanks the name while the level is locked or is a daily reward level.
        if(isLocked() || ShowDailyReward()) {
            if(targetNameLabel) {
                targetNameLabel.text = " ";
            }
        } else {
            if(targetNameLabel) {
                targetNameLabel.text = toShow.targetName;
            }
        }
        if(levelRewardLabel != null) {
            levelRewardLabel.text = "" + toShow.rewardAmount;
        }
        if(targetDescLabel) {
            targetDescLabel.text = toShow.targetDescription;
        }
        if(targetBackStoryLabel) {
            targetBackStoryLabel.text = toShow.targetBackStory;
        }
        if(levelConditionsLabel) {
            levelConditionsLabel.text = toShow.levelConditionsDesc;
        }

        // Daily reward levels hide their story text, but only when the back-story label exists.
        if(ShowDailyReward() && targetBackStoryLabel) {
            targetBackStoryLabel.text = string.Empty;
            if(targetDescLabel) {
                targetDescLabel.text = string.Empty;
            }
            if(levelConditionsLabel) {
                levelConditionsLabel.text = string.Empty;
            }
        }

        // A saved high score of 0, including the missing-key default, hides both the value and its
        // caption.
        int highScoreToDisplay = KeychainPrefs.GetInt("bestHS4Lvl" + toShow.GetLevelKey(useEliteMode), 0);
        if(hScoreLabel) {
            if(highScoreToDisplay > 0) {
                if(hScoreLblLabel) {
                    hScoreLblLabel.text = "High Score";
                }
                hScoreLabel.text = highScoreToDisplay.ToString();
            } else {
                hScoreLabel.text = string.Empty;
                if(hScoreLblLabel) {
                    hScoreLblLabel.text = string.Empty;
                }
            }
        }

        if(controller != null && scoreLabel != null) {
            scoreLabel.text = controller.score.ToString();
        }

        if(newMissionLabel) {
            newMissionLabel.enabled = false;
        }

        //Calculate star value
        string key = "Stars4Lvl" + toShow.GetLevelKey(useEliteMode);
        int starVal = KeychainPrefs.GetInt(key, 0);

        // The 1.5f and 1f arguments go to EmptyAndRefillRoutine as given.
        if(isGameOver && isFirstFinish && levelCompleteSliderFill != null) {
            levelCompleteSliderFill.gameObject.SetActive(true);
            StartCoroutine(levelCompleteSliderFill.EmptyAndRefillRoutine(1.5f, 1f));
        } else if(starVal > 0 && levelCompleteSliderFill != null) {
            levelCompleteSliderFill.gameObject.SetActive(true);
            levelCompleteSliderFill.Fill();
        } else if(levelCompleteSliderFill != null) {
            levelCompleteSliderFill.gameObject.SetActive(false);
        }

        if(levelCompleteAnimateOnce != null) {
            //Enable the widget, animate it only on the first finish
            levelCompleteAnimateOnce.enabled = true;
            if(isFirstFinish && levelCompleteAnimateOnce != null) {
                var tween = levelCompleteAnimateOnce.GetComponent<UITweener>();
                if(tween != null) {
                    tween.Play(true);
                }
            }
        }

        bool showMissionNewLbl = false;
        // Any star count above zero means the level was played, so every completion widget is
        // enabled and has its tweens played and spin started. Each spin is given PlayStarThud as
        // its callback.
        if(starVal > 0) {
            //this level has been played, so enable and animate its completion widgets
            if(levelCompleteWidgets != null) {
                foreach(var widget in levelCompleteWidgets) {
                    if(widget == null) {
                        continue;
                    }
                    widget.enabled = true;
                    var tweeners = widget.gameObject.GetComponents<UITweener>();
                    foreach(var tween in tweeners) {
                        tween.Play(true);
                    }
                    SpinXTimes spin = widget.gameObject.GetComponent<SpinXTimes>();
                    if(spin != null) {
                        spin.StartSpin(PlayStarThud);
                    }
                }
            }
        } else {
            if(levelCompleteWidgets != null) {
                foreach(var widget in levelCompleteWidgets) {
                    if(widget == null) {
                        continue;
                    }
                    widget.enabled = false;
                }
            }
            // An unplayed level counts as current when it is unlocked and has a newMissionLabel.
            // That label then shows and the throb starts; otherwise the throb tweens are switched
            // off.
            if(IsCurrentLevel()) {
                showMissionNewLbl = true;
                newMissionLabel.enabled = true;
                if(throbTween) {
                    throbTween.Play(true);
                }
                if(throbTween2 && throbInited) {
                    throbTween2.Play(true);
                }
            } else {
                if(throbTween) {
                    throbTween.enabled = false;
                }
                if(throbTween2 && throbInited) {
                    throbTween2.enabled = false;
                }
            }
        }

        // Each Refresh starts its own DelayButtons, so the buttons come back two seconds after the
        // latest call.
        if(gameOverButtons != null && gameOverButtons.Length > 0) {
            StartCoroutine(DelayButtons());
        }

        // For example, starVal 2 turns stars 1 and 2 on and star 3 off. Values outside 0–3 look
        // like 0.
        if(!ignoreStars) {
            switch(starVal) {
                case 0:
                DisableStar(star1On, star1Off);
                DisableStar(star2On, star2Off);
                DisableStar(star3On, star3Off);
                break;
                case 1:
                EableStar(star1On, star1Off);
                DisableStar(star2On, star2Off);
                DisableStar(star3On, star3Off);
                break;
                case 2:
                EableStar(star1On, star1Off);
                EableStar(star2On, star2Off);
                DisableStar(star3On, star3Off);
                break;
                case 3:
                EableStar(star1On, star1Off);
                EableStar(star2On, star2Off);
                EableStar(star3On, star3Off);
                break;
                default:
                DisableStar(star1On, star1Off);
                DisableStar(star2On, star2Off);
                DisableStar(star3On, star3Off);
                break;
            }
        }

        return showMissionNewLbl;
    }

    /// <summary>
    /// Relies only on the level being unlocked and the label existing; the caller has already
    /// checked the star count.
    /// </summary>
    public bool IsCurrentLevel() {
        if(!isLocked() && newMissionLabel) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, unlike the real-time waits in this class.
    /// </summary>
    IEnumerator ShowEliteUnlocked() {
        yield return new WaitForSeconds(1.7f);
        ObjectBroker.Get<Dialog>().ShowOk("Elite Missions Unlocked!",
          "Go back to complete levels in elite mode to earn more cash!", "OK", null, false);
    }

    /// <summary>
    /// Real-time wait, so it still ends when the game is paused by timeScale.
    /// </summary>
    IEnumerator DelayButtons() {
        float start = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup < start + 2f) {
            yield return null;
        }
        foreach(var button in gameOverButtons) {
            button.SetActive(true);
        }
        // hideRetry is checked only after the delay, so it can be set during the two seconds.
        if(hideRetry && retryButton) {
            retryButton.SetActive(false);
        }
    }

    [HideInInspector]
    public bool hideRetry;

    /// <summary>
    /// Shows the "off" sprite and hides the "on" one; either may be unassigned.
    /// </summary>
    void DisableStar(UISprite on, UISprite off) {
        if(on) {
            on.enabled = false;
        }
        if(off) {
            off.enabled = true;
        }
    }

    void EableStar(UISprite on, UISprite off) {
        if(on) {
            on.enabled = true;
            // The star's own tweens are replayed on every enable when animateStars is set.
            if(animateStars) {
                UITweener[] twens = on.gameObject.GetComponents<UITweener>();
                foreach(var tween in twens) {
                    tween.Play(true);
                }
            }
        }
        if(off) {
            off.enabled = false;
        }
    }
    /// <summary>
    /// Plays the checkmark sound at half volume when a completion widget's spin ends.
    /// </summary>
    public void PlayStarThud() {
        SoundList.PlaySound(SoundList.checkmark, .5f);
    }
}
