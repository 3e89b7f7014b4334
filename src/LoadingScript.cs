/*
 * Singleton loading screen. Awake loads the splash texture, and Start loads sceneToLoad additively
 * in the background. After the load it waits one more second, shows a tap prompt, and polls every
 * frame until Tapped sets continueLoading. Messages from YerdyHandler that are pending during the
 * wait or after the tap are shown through loadingPanel. If none is pending after the tap,
 * Display(false) hides the children and unloads the splash. continueLoading gates both Display and
 * the back-button quit prompt.
 */
using UnityEngine;
using System.Collections;

public class LoadingScript : Singleton<LoadingScript>
{
	public string sceneToLoad = "ChaseScene";
	public LoadingPanel loadingPanel;
	public UILabel tapToContinue;
	public TweenScale tapTween;
	public bool continueLoading = false;
	public Dialog quitDialog;
	public TextureUnloader splashTexture;
	public bool startSplashActive = true;

	void Awake()
	{
		// A duplicate instance returns here and never loads the splash texture.
		if (SingletonFailure())
		{
			return;
		}

		splashTexture.LoadTexture();
	}
	
	void Tapped()
	{
		continueLoading = true;
		// Clearing this releases anything polling IsStartSplashActive, such as menu music waiting
		// for the splash to end.
		startSplashActive = false;

		if (SoundManager.instance != null)
		{
			SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_select");
		}
	}
	
	IEnumerator Start()
	{
		AsyncOperation loadOperation = Application.LoadLevelAdditiveAsync(sceneToLoad);

		yield return loadOperation;
		
		yield return new WaitForSeconds(1.0f);
		
		tapToContinue.text = "Tap to Continue";
		tapTween.Play(true);
		
		// Only Tapped ends this loop, called from Update on gamepad A or Return; the message check
		// runs every frame while waiting.
		while (!continueLoading)
		{	
			yield return new WaitForEndOfFrame();
			if (YerdyHandler.Instance.IsMessageAvailable())
			{
				loadingPanel.ShowWithOperation(YerdyHandler.Instance.ShowMessage());
			}
		}
		
		tapToContinue.text = "Loading...";
		
		if (YerdyHandler.Instance.IsMessageAvailable())
		{
			loadingPanel.ShowWithOperation(YerdyHandler.Instance.ShowMessage());				
		}
		else
		{
			Display(false);
		}
	}

	public void RunAds(bool useAdsStyle = true)
	{
		LoadSplash(true);

		NGUITools.SetActive(gameObject, true);

		loadingPanel.ChangeStyle( useAdsStyle ? LoadingPanel.Style.Ads : LoadingPanel.Style.Splash);

		//passes off history to be run first. this way ad messages are highest priority.
		if (YerdyHandler.Instance.IsMessageAvailable())
		{
			loadingPanel.ShowWithOperation(YerdyHandler.Instance.ShowMessage());				
		}
		else
		{
			// Reached only when no message is pending.
			loadingPanel.ShowWithOperation( InterstitialHandler.Instance.RunAds() );
		}
	}

	public void Display(bool enabled)
	{
		// Before the first tap this does nothing, so the splash cannot be hidden or reloaded
		// early.
		if(continueLoading)
		{
			NGUITools.SetActiveChildren(gameObject, enabled);
			LoadSplash(enabled);
		}
	}

	public void LoadSplash(bool enabled)
	{
		if(enabled)
		{
			splashTexture.LoadTexture();
		}
		else
		{
			splashTexture.UnloadTexture();
		}
	}

	public bool IsStartSplashActive()
	{
		return startSplashActive;
	}
	
	void Update()
	{
		// back button
		if ((Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape))||
			(Application.platform == RuntimePlatform.OSXEditor && Input.GetKey(KeyCode.B)))
		{
			// splash screen still up so quit
			if(!Singleton<LoadingScript>.GetInstance.continueLoading)
			{
				Debug.Log("LOADING SCRIPT - BACK BUTTON - STILL ON SPLASH");
				
				// This runs on every frame the key is held; only the Quit choice calls
				// Application.Quit.
				quitDialog.ShowYesNo("Quit Game?", "Do you really want to quit to home screen?", "Quit", "Cancel", () => 
				{	                    
                    Application.Quit();
				});
			}
		}

		// Android gamepad?
		if(InputAndroidGamepad.instance != null && InputAndroidGamepad.instance.getA() ||
		Input.GetKey(KeyCode.Return))
		{
			Tapped();
		}
	}
}
