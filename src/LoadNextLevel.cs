using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LoadNextLevel : MonoBehaviour {
    private const string LastShownTipKey = "LoadingLevel_LastShownTip";

    public static string sceneToLoad;
    public float crossHairSpeed = 1.0f;
    private AsyncOperation loadLevel;
    public static string transitionSceneName = "TransitionScene";
	public Texture2D crossHairTexture;
    public UILabel hintText;
    public UILabel loadingText;
    private Rect crossHairRect;
    public static bool fromMainMenu = false;
	public static bool openLvlSelect = false;
	public static bool showEliteUnlockedDialog = false;
	public static int worldToOpen = 1;
	public static bool eliteMode = false;
	public static int lvlsPlayedSinceAd = 0;
	/// <summary>
	/// movingUp true means y increases, which moves the crosshair down in GUI coordinates.
	/// </summary>
	private bool movingUp = false, movingLeft = false, hideCrossHair = false;
    public static readonly List<string> POSSIBLE_HINTS = new List<string> {
        "Short on Cash? Defeat the Daily Bird, Watch Videos, or Complete Offers to earn more Free Cash!",
    };

	public static void Load ()
	{
		Application.LoadLevel(transitionSceneName);
	}

	// Use this for initialization
	void Start () {
		// Set starting place
		crossHairRect = new Rect(UnityEngine.Random.Range(0, Screen.width), UnityEngine.Random.Range(0, Screen.height), Screen.width / 6, Screen.height / 9);

        ShowNewHintText();

        // go for real work
        Time.timeScale = 1f;
        StartCoroutine(LoadNewLevel());
    }

    IEnumerator LoadNewLevel()
    {
		// Do this here to clear out memory and get a start before loading is about to happen
		Resources.UnloadUnusedAssets();
		
		// This might make it run more effecient
		GC.Collect();

        // Level and load it
        loadLevel = Application.LoadLevelAdditiveAsync(LoadNextLevel.sceneToLoad);

        string loadingDots = ".";
        float timePassedPerDot = 0.0f;

        loadingText.text = "Loading.";
        while (!loadLevel.isDone)
        {
            timePassedPerDot += Time.deltaTime;
            // A dot is added about every 0.3 seconds, cycling ".", "..", "...", then back to ".".
            if (timePassedPerDot > 0.3f)
            {
                timePassedPerDot = 0;
                loadingDots += ".";
                if (loadingDots.Length > 3) loadingDots = ".";
                loadingText.text = "Loading" + loadingDots;
            }

            yield return null;
        }

        // After the game scene is loaded, do it for 12 more frames to allow for loading of all materials and stuff in game
        yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;

        // Delete this
        GameObject.Destroy(this.gameObject);
	}

    private void ShowDefaultHint ()
    {
        int tipIndex = UnityEngine.Random.Range(0, POSSIBLE_HINTS.Count);
        string tip = POSSIBLE_HINTS[tipIndex];
        hintText.text = "Hint: " + tip;
    }

    private void ShowNewHintText ()
    {
		if(InventoryManager.instance != null && InventoryManager.instance.OwnsItem("Boat"))
        {
            hintText.text = string.Empty;
            return;
        }

        // Rotates through hints in order, persisting the last index so the next load shows the
        // next one.
        try
        {
            int tipIndex = -1;
            if (PlayerPrefs.HasKey(LastShownTipKey))
            {
                tipIndex = PlayerPrefs.GetInt(LastShownTipKey);
            }

            tipIndex++;

            // A stored index from a longer list or a negative value restarts at 0; with one hint
            // it is always 0.
            if (tipIndex >= POSSIBLE_HINTS.Count || tipIndex < 0)
            {
                tipIndex = 0;
            }

            PlayerPrefs.SetInt(LastShownTipKey, tipIndex);
            hintText.text = POSSIBLE_HINTS[tipIndex];
        }
        catch
        {
            ShowDefaultHint();
        }
    }

    /// <summary>
    /// Bounces the crosshair off the screen edges; speed is in pixels per second since it scales by
    /// deltaTime.
    /// </summary>
    void OnGUI() {
		if(hideCrossHair || crossHairTexture == null)
		{
			return;
		}

		// Figure out the cross hair moving direction based on the position of the edge of the screen
		// x
		if(crossHairRect.x <= 0)
		{
			movingLeft = false;
		}
		else if(crossHairRect.x >= Screen.width - crossHairRect.width)
		{
			movingLeft = true;
		}
		// y
		if(crossHairRect.y <= 0)
		{
			movingUp = true;
		}
		else if(crossHairRect.y >= Screen.height - crossHairRect.height)
		{
			movingUp = false;
		}

		// Apply cross hair position direction movement
		if(movingLeft)
		{
			crossHairRect.x += -crossHairSpeed * Time.deltaTime;
		}
		else
		{
			crossHairRect.x += crossHairSpeed * Time.deltaTime;
		}
		
		if(movingUp)
		{
			crossHairRect.y += crossHairSpeed * Time.deltaTime;
		}
		else
		{
			crossHairRect.y += -crossHairSpeed * Time.deltaTime;
		}

		// The first frame's bounds check uses the Start size; every frame after uses 128.
		crossHairRect.width = 128;
		crossHairRect.height = 128;

        GUI.DrawTexture(new Rect(crossHairRect), crossHairTexture);
	}
}
