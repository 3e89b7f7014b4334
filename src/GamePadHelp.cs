/*
 * Shows a gamepad help dialog once, with a controller image loaded from Resources, and unloads
 * that image when hidden. Awake registers the static instance and deactivates the object until
 * Show is called.
 */
using UnityEngine;

public class GamePadHelp : Dialog 
{
	public UITexture uiTexture;
	
	private bool hasShownOnce = false;
	
	public static GamePadHelp instance;
	
	public string imagePath = "controller";
	
	private void Awake()
	{
		base.Awake();
		
		instance = this;
		
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Show the help tutorial
	/// </summary>
	/// <returns>Returns true if we showed the help</returns>
	public bool Show()
	{
		// The dialog appears only once per instance, and only when an Android gamepad input
		// handler exists; otherwise Show returns false.
		if(hasShownOnce || InputAndroidGamepad.instance == null)
			return false;
		
		ShowOk( (name.Contains("Powerup"))? "Power-up Selection": "Weapon Selection", string.Empty, "SELECT", null );
		
		hasShownOnce = true;
		uiTexture.enabled = true;
		uiTexture.mainTexture = Resources.Load(imagePath, typeof(Texture)) as Texture;
		uiTexture.MakePixelPerfect();
		
		canDismiss = false;
		
		// Chooses which button is stored as focusHistory, depending on whether the menu was paused
		// on start.
		if(!Menu.instance.isPausedOnStart)
			focusHistory = GameObject.Find("StartButton");
		else
			focusHistory = GameObject.Find("PlayAgainButton");
		
		return true;
	}
	
	/// <summary>
	/// Hide the tutorial.
	/// </summary>
	public void Hide()
	{
		uiTexture.enabled = false;
		
		// The texture is detached from the UITexture before Resources.UnloadAsset, so the widget
		// holds no reference to an unloaded asset.
		Texture prev = uiTexture.mainTexture;
		uiTexture.mainTexture = null;
		
		if(prev != null)
			Resources.UnloadAsset(prev);
		
		Dismiss();
	}
}
