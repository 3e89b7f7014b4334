/*
 * Picker for the player's portrait style. It stays hidden until Show and highlights the current
 * choice by enabling one of two background textures. The selection methods save the choice in
 * GameConfig and then redraw the highlight.
 */
using UnityEngine;

public class PortraitSelect : MonoBehaviour {

    public UITexture defaultBG;
    public UITexture contestBG;

    void Awake() {
        ObjectBroker.Register(this);
        Hide();
    }

    public void Show() {
        // Logs the "Pick Your Assassin" feature use before revealing the picker.
        Yerdy.LogFeatureUse("Pick Your Assassin");
        NGUITools.SetActiveChildren(gameObject, true, true);
    }

    void Hide() {
        NGUITools.SetActiveChildren(gameObject, false, true);
    }

    void Start() {
        UpdateButtonColors();
    }

    void UpdateButtonColors() {
        // Exactly one background is enabled: the default one only when the saved portrait equals
        // DEFAULT_PORTRAIT.
        if(GameConfig.instance.GetCurrPortrait() == GameConfig.DEFAULT_PORTRAIT) {
            contestBG.enabled = false;
            defaultBG.enabled = true;
        } else {
            contestBG.enabled = true;
            defaultBG.enabled = false;

        }
    }

    void SelectDefault() {
        GameConfig.instance.SetPortrait(GameConfig.DEFAULT_PORTRAIT);
        UpdateButtonColors();
    }
    void SelectContest() {
        GameConfig.instance.SetPortrait(GameConfig.CONTEST_PORTRAIT);
        UpdateButtonColors();
    }
}
