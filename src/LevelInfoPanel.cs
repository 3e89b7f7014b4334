/*
 * Panel that shows a level's details through its LevelDetailDisplay and holds the easy/elite
 * choice. That choice is saved per level under "UseElite" plus the level key, with 1 meaning
 * elite. Show restores it, and levels offering elite with no saved choice default to elite. Play
 * either goes through the in-game HUD or loads the level's scene. Hide returns to MainMenu when a
 * HUD exists and otherwise just hides the panel.
 */
using UnityEngine;

public class LevelInfoPanel : MonoBehaviour {


    public LevelDetailDisplay detailDisplay;
    InGameHud hud;


    public UICheckbox easyCheckbox;
    public UICheckbox eliteCheckbox;

    public GameObject modeSelectGroup;
    public const string ELITE_PARAM_PREFIX = "UseElite";

    /// <summary>
    /// Awake runs before Start sets hud, so this first Hide only deactivates the children.
    /// </summary>
    void Awake() {
        ObjectBroker.Register(this);
        Hide();
    }


    void Start() {
        hud = ObjectBroker.Get<InGameHud>();
    }
    public void Show(LevelDetails details, bool fromMainMenu) {
        detailDisplay.levelDetails = details;
        // A missing key reads as 0, meaning easy.
        if(KeychainPrefs.GetInt(ELITE_PARAM_PREFIX + details.levelKey, 0) == 0) {
            easyCheckbox.isChecked = true;
            eliteCheckbox.isChecked = false;
            detailDisplay.UseEliteMode(false);
        } else {
            easyCheckbox.isChecked = false;
            eliteCheckbox.isChecked = true;
            detailDisplay.UseEliteMode(true);
        }
        detailDisplay.Refresh();
        if(details.IsEliteAvailable()) {
            easyCheckbox.gameObject.SetActive(true);
            eliteCheckbox.gameObject.SetActive(true);
            // HasKey tells "never chose" apart from an explicit easy choice; only the first case
            // is switched to elite and refreshed again.
            if(!KeychainPrefs.HasKey(ELITE_PARAM_PREFIX + details.levelKey)) {
                easyCheckbox.isChecked = false;
                eliteCheckbox.isChecked = true;
                detailDisplay.UseEliteMode(true);
                detailDisplay.Refresh();
            }
        } else {
            easyCheckbox.gameObject.SetActive(false);
            eliteCheckbox.gameObject.SetActive(false);
        }

        NGUITools.SetActiveChildren(gameObject, true);
        // Recorded for LoadNextLevel.
        LoadNextLevel.fromMainMenu = fromMainMenu;
    }

    public void Hide() {
        if(hud != null) {
            LoadNextLevel.sceneToLoad = "MainMenu";
            LoadNextLevel.Load();
        } else {
            NGUITools.SetActiveChildren(gameObject, false);
        }
    }

    /// <summary>
    /// Before playing, it captures world-select offsets and stores the elite flag. It also
    /// refreshes the controller's elite and non-elite lists and targets.
    /// </summary>
    public void PlayClicked(LevelDetails details, bool eliteMd) {
        if(ObjectBroker.Get<WorldSelect>() != null) {
            ObjectBroker.Get<WorldSelect>().CaptureOffsets();
        }
        LoadNextLevel.eliteMode = eliteMd;
        var con = ObjectBroker.Get<KittensGameController>();
        if(con != null) {
            foreach(var e in con.elites) {
                e.Refresh();
            }
            foreach(var e in con.nonelites) {
                e.Refresh();
            }
            con.RefreshTargets();
        }
        if(hud != null) {
            hud.PlayClicked();
        } else {
            if(!detailDisplay.isLocked()) {
                LoadNextLevel.sceneToLoad = details.thisLevelSceneName;
                LoadNextLevel.Load();
            } else {
                ObjectBroker.Get<Dialog>().ShowOk("Locked", "Complete previous mission to unlock this one", "OK", null, true);
            }
        }
    }

    /// <summary>
    /// Checkbox callbacks only redraw; the saved mode changes in EasyTapped and EliteTapped.
    /// </summary>
    public void EasySelected(bool selected) {
        detailDisplay.Refresh();
    }

    public void EliteSelected(bool selected) {
        detailDisplay.Refresh();
    }

    public void EliteTapped() {

        // Saving first means a later Show for this level reopens in elite.
        KeychainPrefs.SetInt(ELITE_PARAM_PREFIX + detailDisplay.levelDetails.levelKey, 1);
        detailDisplay.UseEliteMode(true);
        detailDisplay.Refresh();
    }

    public void EasyTapped() {

        KeychainPrefs.SetInt(ELITE_PARAM_PREFIX + detailDisplay.levelDetails.levelKey, 0);
        detailDisplay.UseEliteMode(false);
        detailDisplay.Refresh();
    }

}
