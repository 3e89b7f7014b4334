/*
 * Runs the world-selection map overlay. ShowMap animates the world buttons in, and clicking a
 * world (LoadLevel1..3) zooms the map toward that world's current level button. When the zoom
 * finishes, control passes to WorldSelect.Show. Each step is chained through tween completion
 * callbacks: callWhenFinished names a method on this object, and eventReceiver is this gameObject.
 * Buttons are deactivated when an animation starts and reactivated in its completion callback, so
 * input is blocked mid-animation. worldClicked and mapPositionOffset are written by the zoom-in
 * methods and read later by the callbacks.
 */
using UnityEngine;

public class PreWorldSelect : MonoBehaviour
{
    public GameObject buttonGroup;
    public GameObject world1ButtonHighlight;
    public GameObject world2ButtonHighlight;
    public GameObject world3ButtonHighlight;
    public GameObject closeButton;
    public TweenPosition worldButtonsTween;
    public GameObject showWorldTweens;
    /// <summary>
    /// Set true by ShowMap and false by Hide.
    /// </summary>
    [HideInInspector]
	public bool  showing;
    WorldSelect worldSelect;
    /// <summary>
    /// Local position of the level button (or stored last offset) the map zoomed toward;
    /// EnableZoneButtons hands it to WorldSelect.Show.
    /// </summary>
    Vector3 mapPositionOffset;

    /// <summary>
    /// Per-world map anchors: zooming in targets anchor minus button position, and zooming out
    /// targets anchor plus the given position.
    /// </summary>
    Vector3 world1Dest = new Vector3(300, 700, 0);
    Vector3 world2Dest = new Vector3(-730, -140, 0);
    Vector3 world3Dest = new Vector3(502, -1348, 0);

    /// <summary>
    /// World that the zoom targets; set by LoadLevel1..3 or by a nonzero ShowMap argument, and read
    /// by SimulateZoneClick and EnableZoneButtons.
    /// </summary>
    int worldClicked = 1;

    void  Awake()
    {
        // Registering lets other components reach this instance through ObjectBroker.Get, and the
        // children start inactive until ShowMap.
        ObjectBroker.Register(this);
        NGUITools.SetActiveChildren(gameObject, false, false);
    }

    void Start()
    {
        worldSelect = ObjectBroker.Get<WorldSelect>();
        // Only when no daily reward level exists and shots remain is the manager reinitialized;
        // the dialog appears only if that produced a level.
        if (DailyRewardManager.instance.GetDailyRewardLevel() == null && DailyRewardManager.instance.shotsRemaining > 0)
        {
            DailyRewardManager.instance.ReInitialize();
            if (DailyRewardManager.instance.GetDailyRewardLevel() != null)
            {
                Debug.LogError("Show daily reward avail dialog");
                ObjectBroker.Get<Dialog>().ShowOk("Daily Reward!", "Your daily reward challenge is available, now go hunt down that bird!", "OK", null, false);
            }
        }
    }

    public void Hide()
    {
        ObjectBroker.Get <MainMenuDemo>().Refresh();
        NGUITools.SetActiveChildren(gameObject, false, false);
        showing = false;
        // Resets every tween on showWorldTweens and the world-buttons tween, so the next ShowMap
        // starts from the initial state.
        UITweener[] tweens = showWorldTweens.GetComponents<UITweener>();
        foreach (UITweener tween in tweens)
            tween.ResetAsForward();
        worldButtonsTween.ResetAsForward();
    }

    public void ShowMap()
    {
        ShowMap(0);
    }

    /// <summary>
    /// An argument of 0 plays the normal 0.45 s slide-in and re-enables buttons in PanelShown. Any
    /// other value enables buttons immediately, plays a 0.01 s slide, then SimulateZoneClick opens
    /// that world.
    /// </summary>
    public void ShowMap(int worldNumToPreOpen)
    {
        NGUITools.SetActiveChildren(gameObject, true, false);
        DeactivateButtons();
        showing = true;

        worldButtonsTween.method = UITweener.Method.Linear;

        if (worldNumToPreOpen == 0)
        {
            worldButtonsTween.duration = .45f;
            worldButtonsTween.callWhenFinished = "PanelShown";
            worldButtonsTween.eventReceiver = gameObject;
        }
        else
        {
            DeactivateButtons();
            worldButtonsTween.duration = .01f;
            worldClicked = worldNumToPreOpen;
            worldButtonsTween.callWhenFinished = "SimulateZoneClick";
            worldButtonsTween.eventReceiver = gameObject;
            PanelShown();
        }

        worldButtonsTween.Play(true);
    }

    /// <summary>
    /// Values of worldClicked outside 1..3 match no case, so buttons come back but no world is
    /// loaded.
    /// </summary>
    void SimulateZoneClick()
    {
        ReactivateButtons();

        switch (worldClicked)
        {
            case 1: LoadLevel1(); break;
            case 2: LoadLevel2(); break;
            case 3: LoadLevel3(); break;
        }
    }

    public void PanelShown()
    {
        ReactivateButtons();
    }

    /// <summary>
    /// Worlds are checked in order 1, 2, 3, and the first with a current level button gets its
    /// highlight. If all three return null, curLvlDisp stays null and nothing is highlighted.
    /// </summary>
    void HighlightCurrentWorld()
    {
        var curLvlDisp = worldSelect.GetCurrentLevelButton(1);
        int cur = 1;
        if (curLvlDisp == null)
        {
            curLvlDisp = worldSelect.GetCurrentLevelButton(2);
            cur = 2;
            if (curLvlDisp == null)
            {
                curLvlDisp = worldSelect.GetCurrentLevelButton(3);
                cur = 3;
            }
        }
        if (curLvlDisp != null)
        {
            if (cur == 1)
            {
                if (world1ButtonHighlight)
                    world1ButtonHighlight.SetActive(true);
            }
            else if (cur == 2)
            {
                if (world2ButtonHighlight)
                    world2ButtonHighlight.SetActive(true);
            }
            else if (cur == 3)
            {
                if (world3ButtonHighlight)
                    world3ButtonHighlight.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Plays the buttons tween backward over 0.25 s; on completion Hide runs, which deactivates the
    /// children and resets the tweens.
    /// </summary>
    public void HideMap()
    {
        DeactivateButtons();
        worldButtonsTween.duration = .25f;
        worldButtonsTween.method = UITweener.Method.Linear;
        worldButtonsTween.Play(false);
        worldButtonsTween.callWhenFinished = "Hide";
        worldButtonsTween.eventReceiver = gameObject;
    }

    /// <summary>
    /// Completion callback of the zoom-in tween; it opens the chosen world with the offset stored
    /// by LoadLevel1..3.
    /// </summary>
    public void EnableZoneButtons()
    {
        worldSelect.Show(worldClicked, mapPositionOffset);
    }

    public void LoadLevel1()
    {
        worldClicked = 1;

        // find last button clicked
        var lastbutton = worldSelect.GetCurrentLevelButton(1);
        Vector3 toPos = Vector3.zero;
        if (lastbutton != null)
        {
            Debug.Log("   zooming to button " + lastbutton.name);
            toPos = lastbutton.transform.localPosition;
        }
        else
        {
            Debug.Log("   no button to zoom to, use last position: " + WorldSelect.lastWorld1Offsets);
            toPos = WorldSelect.lastWorld1Offsets;
        }
        mapPositionOffset = toPos;
        // Subtracting the button position moves that button under the anchor. For example, a
        // button at (100, 200, 0) gives (300-100, 700-200, 0) = (200, 500, 0).
        Vector3 toMapPosition = new Vector3(world1Dest.x - toPos.x, world1Dest.y - toPos.y,
                                                world1Dest.z);
        // play zoom animation
        PlayZoomWorldInTween(toMapPosition);
    }

    public void LoadLevel2()
    {
        worldClicked = 2;

        // find last button clicked
        var lastbutton = worldSelect.GetCurrentLevelButton(2);
        Vector3 toPos = Vector3.zero;
        if (lastbutton != null)
        {
            Debug.Log("   zooming to button " + lastbutton.name);
            toPos = lastbutton.transform.localPosition;
        }
        else
        {
            Debug.Log("   no button to zoom to, use last position");
            toPos = WorldSelect.lastWorld2Offsets;
        }
        mapPositionOffset = toPos;
        Vector3 toMapPosition = new Vector3(world2Dest.x - toPos.x, world2Dest.y - toPos.y,
                                                world2Dest.z);
        // play zoom animation
        PlayZoomWorldInTween(toMapPosition);
    }

    public void LoadLevel3()
    {
        worldClicked = 3;

        // find last button clicked
        var lastbutton = worldSelect.GetCurrentLevelButton(3);
        Vector3 toPos = Vector3.zero;
        if (lastbutton != null)
        {
            Debug.Log("   zooming to button " + lastbutton.name);
            toPos = lastbutton.transform.localPosition;
        }
        else
        {
            Debug.Log("   no button to zoom to, use last position");
            toPos = WorldSelect.lastWorld3Offsets;
        }
        mapPositionOffset = toPos;

        Vector3 toMapPosition = new Vector3(world3Dest.x - toPos.x, world3Dest.y - toPos.y,
                                                world3Dest.z);
        // play zoom animation
        PlayZoomWorldInTween(toMapPosition);
    }

    /// <summary>
    /// Every UITweener on showWorldTweens plays forward. Only TweenPosition tweens get the new
    /// target and the EnableZoneButtons callback.
    /// </summary>
    void PlayZoomWorldInTween(Vector3 dest)
    {
        DeactivateButtons();

        UITweener[] tweens = showWorldTweens.GetComponents<UITweener>();
        foreach (UITweener tween in tweens)
        {
            if (tween is TweenPosition)
            {
                TweenPosition tp = (TweenPosition)tween;
                tp.to = dest;
                tween.callWhenFinished = "EnableZoneButtons";
                tween.eventReceiver = gameObject;
            }
            tween.Play(true);
        }
    }

    /// <summary>
    /// Reverses the zoom with the anchor plus fromPos as target, then re-enables buttons. Any world
    /// other than 2 or 3 uses the world 1 anchor.
    /// </summary>
    public void PlayZoomWorldOutTween(Vector3 fromPos, int world)
    {
        // which world?
        Vector3 dest = new Vector3(world1Dest.x + fromPos.x, world1Dest.y + fromPos.y, world1Dest.z);
        if (world == 2) dest = new Vector3(world2Dest.x + fromPos.x, world2Dest.y + fromPos.y, world2Dest.z);
        if (world == 3) dest = new Vector3(world3Dest.x + fromPos.x, world3Dest.y + fromPos.y, world3Dest.z);

        DeactivateButtons();
        UITweener[] tweens = showWorldTweens.GetComponents<UITweener>();
        foreach (UITweener tween in tweens)
        {
            if (tween is TweenPosition)
            {
                TweenPosition tp = (TweenPosition)tween;
                tp.to = dest;
                tween.callWhenFinished = "ReactivateButtons";
                tween.eventReceiver = gameObject;
            }
            tween.Play(false);
        }
    }

    /// <summary>
    /// Same target as the zoom-out, but its callback is HideMap, so the chain runs zoom out, then
    /// buttons slide out, then Hide.
    /// </summary>
    public void PlayZoomCompletelyOutTween(Vector3 fromPos, int world)
    {
        // which world?
        Vector3 dest = new Vector3(world1Dest.x + fromPos.x, world1Dest.y + fromPos.y, world1Dest.z);
        if (world == 2) dest = new Vector3(world2Dest.x + fromPos.x, world2Dest.y + fromPos.y, world2Dest.z);
        if (world == 3) dest = new Vector3(world3Dest.x + fromPos.x, world3Dest.y + fromPos.y, world3Dest.z);

        DeactivateButtons();
        UITweener[] tweens = showWorldTweens.GetComponents<UITweener>();
        foreach (UITweener tween in tweens)
        {
            if (tween is TweenPosition)
            {
                TweenPosition tp = (TweenPosition)tween;
                tp.to = dest;
                tween.callWhenFinished = "HideMap";
                tween.eventReceiver = gameObject;
            }
            tween.Play(false);
        }
    }

    void ReactivateButtons()
    {
        // The group is activated before the lookup because GetComponentsInChildren skips inactive
        // objects by default, so refreshing first would miss the markers.
        buttonGroup.SetActive(true);
        var stars = buttonGroup.GetComponentsInChildren<WorldDailyRwd>();
        foreach (var wdr in stars)
            wdr.Refresh();
        closeButton.SetActive(true);
        HighlightCurrentWorld();
    }

    void DeactivateButtons()
    {
        buttonGroup.SetActive(false);
        closeButton.SetActive(false);
        // Highlights are optional; Unity's bool test on a GameObject skips unassigned ones.
        if (world1ButtonHighlight)
            world1ButtonHighlight.SetActive(false);
        if (world2ButtonHighlight)
            world2ButtonHighlight.SetActive(false);
        if (world3ButtonHighlight)
            world3ButtonHighlight.SetActive(false);
    }

    public void ShowCatSelect()
    {
        ObjectBroker.Get<PortraitSelect>().Show();
    }
}
