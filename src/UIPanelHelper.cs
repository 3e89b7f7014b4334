// Extends the NGUI framework to allow showing/hiding panels

using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// This can be attached to outermost game object in a panel,
/// but it will work if it's in the script chain for this outermost game object.
///
/// Not FSM driven, "setactive" is used.
///
/// Determine whether you want to turn off children (children handle highlight)
/// or whether you want to turn off just the parent (highlights are independent
/// </summary>
public class UIPanelHelper : MonoBehaviour
{
    public UITweener[] bringInTweens;

    /// <summary>
    /// Starts with an empty handler so it can be invoked without a null check.
    /// </summary>
    public System.Action<bool> visibilityChanged = delegate (bool a) { return; }; //boolean: isvisible

    public bool turnOffChildren = false;

    public bool panelVisible = true;
    public bool pauseWhenShown = false;
    /// <summary>
    /// Time scale saved at Show; Hide restores it, so a Hide with no prior Show sets it back to 1.
    /// </summary>
    private float initialTimeScale = 1f;
    private bool timeScaleSaved = false;

    public static UIPanelHelper FindMine(GameObject gameObject)
    {
        return NGUITools.FindInParents<UIPanelHelper>(gameObject);
    }

    public virtual void Hide()
    {
        Hide(false);
    }

    public virtual void Hide(bool immediate)
    {
        // Time is restored before the tween out, so play resumes while the panel is still sliding
        // away.
        if (pauseWhenShown) {
            Time.timeScale = initialTimeScale;
            timeScaleSaved = false;
        }

        if (immediate) {
            Deactivate();
        } else {
            foreach (UITweener tween in bringInTweens)
                tween.Play(false);
            // The wait uses the first tween's duration only; any longer tween may be cut short
            // when the panel deactivates.
            if (bringInTweens != null && bringInTweens.Length > 0)
                StartCoroutine("DeactivateAfter", bringInTweens[0].duration);
            else
                StartCoroutine("DeactivateAfter", 0f);
        }
    }

    /// <summary>
    /// Uses real time because a paused time scale of zero would keep the wait from ever ending.
    /// </summary>
    IEnumerator DeactivateAfter(float delay) {
        float start = Time.realtimeSinceStartup;
        while (start + delay > Time.realtimeSinceStartup) yield return null;
        Deactivate();
    }

    void Deactivate() {
        panelVisible = false;
        if (turnOffChildren) {
            NGUITools.SetActiveChildren(base.gameObject, false, true);
        } else {
            NGUITools.SetActive(base.gameObject, false);
        }
        visibilityChanged(false);
    }

    public virtual void Show()
    {
        StopCoroutine("DeactivateAfter");
        // The current scale is saved before pausing so Hide can restore it rather than forcing 1.
        if (pauseWhenShown) {
            if (!timeScaleSaved) {
                initialTimeScale = Time.timeScale;
                timeScaleSaved = true;
            }
            KittensGameController.PauseTimeScale();
        }
        panelVisible = true;
        if (turnOffChildren) {
            NGUITools.SetActiveChildren(base.gameObject, true, true);
        } else {
            NGUITools.SetActive(base.gameObject, true);
        }
        visibilityChanged(true);
        // Tweens play after activation, because inactive objects would not run them.
        foreach (UITweener tween in bringInTweens)
            tween.Play(true);
    }

    public bool IsVisible
    {
        get
        {
            return this.panelVisible;
        }
    }

    /// <summary>
    /// On re-enable, reapplies the stored visibility so a panel hidden earlier stays hidden.
    /// </summary>
    protected virtual void OnEnable() {
        if (!panelVisible) {
            if (turnOffChildren) {
                NGUITools.SetActiveChildren(base.gameObject, false, true);
            } else {
                NGUITools.SetActive(base.gameObject, false);
            }
        } else {
            if (turnOffChildren) {
                NGUITools.SetActiveChildren(base.gameObject, true, true);
            } else {
                NGUITools.SetActive(base.gameObject, true);
            }
        }
    }
}
