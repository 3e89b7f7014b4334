using UnityEngine;
using System.Collections;
using FLU;

public class MainMenuDemo : MonoBehaviour
{
	public GameObject videoButton;
	public GameObject deadliestKittenButton;
	
	void Awake ()
	{
		ObjectBroker.Register(this);
		if ( ! KeychainPrefs.HasKey("FirstClick1"))
		{
			videoButton.SetActive(false);
		}
	}

	void Start()
    {
        ToggleMusic.InitVibrateMode();

		StartCoroutine(PlayMenuMusic());

        int deadliestKittenVisible = (int) GameConfig.deadliestKittenVisible;
        Debug.Log("deadliestKittenVisible = " + deadliestKittenVisible);
        if (deadliestKittenVisible == 0 && deadliestKittenButton != null) // == false
        {
            deadliestKittenButton.SetActive(false);
        }

        if (KeychainPrefs.GetInt(
			TPMQuiz.RECOVER_QUIZ, 0 ) == 1)
		{
			KeychainPrefs.DeleteKey(TPMQuiz.RECOVER_QUIZ);
			
			ObjectBroker.Get<Dialog>().ShowOk("Quiz Reward", "We notice your game got unloaded while watching the quiz, here's the reward!", "Thanks!", () =>
			{
				InventoryManager.instance.AddItemCount(
					InventoryManager.ComsumableType.Coins,
					2000,
					InventoryManager.TransactionType.Earned);

                SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_buy");
			});
		} 
		
		Debug.Log("MainMenuDemo.Start(), LoadNextLevel.worldToOpen = " + LoadNextLevel.worldToOpen);
		if (LoadNextLevel.worldToOpen == 3 && ! KeychainPrefs.HasKey("SeenEndMsg2"))
		{
			KeychainPrefs.SetInt("SeenEndMsg2",1);
			
			ObjectBroker.Get<Dialog>().ShowOk("Congratulations", "You've liberated the desert of the dogs military encampments! Next you'll take on the dog capital of Dogma.", "OK");
		}
	}

	public void OfferWallClicked()
	{
		ObjectBroker.Get<OfferwallDialog>().Show();
	}

	public void Refresh()
	{
		if (KeychainPrefs.HasKey("FirstClick1"))
		{
			videoButton.SetActive(true);
		}
		else
		{
			videoButton.SetActive(false);
		}
	}
	
    public IEnumerator PlayMenuMusic()
    {
		yield return new WaitForSeconds(0.3f);
		
		while(Singleton<LoadingScript>.GetInstance != null && Singleton<LoadingScript>.GetInstance.IsStartSplashActive())
		{
			yield return null;
		}
		
		WorldSelect worldPanel = ObjectBroker.Get<WorldSelect>();
		while (
			worldPanel != null && worldPanel.showing )
		{
			yield return new WaitForSeconds(0.1f);
		}

		SoundManager.instance.LoadRandomMusic("Menu");
        SoundManager.instance.StartMusic();
    }
	
	public void ShowWorldButtons()
	{
		ObjectBroker.Get<PreWorldSelect>().ShowMap();
	}
	
	public void ShowCredits()
	{
		ObjectBroker.Get<Credits>().Show();
	}
	
	public void FBClicked()
	{
		SocialManager.instance.DoFacebookLoginAndPost(true);
	}
	
	public void TwitterClicked()
	{
		SocialManager.instance.DoTweet(null);
	}
	
	public void PlayCinematic()
	{
#if UNITY_ANDROID || UNITY_IPHONE 
		string fileName = "TestVideoCinematic.mp4";
		
		Handheld.PlayFullScreenMovie (fileName, Color.white, FullScreenMovieControlMode.Full);
#else
		ObjectBroker.Get<Videos>().Show();
		return;
#endif
	}
	
	void Update ()
	{
        if (Input.GetKey(KeyCode.Escape))
        {
            ObjectBroker.Get<Dialog>().ShowYesNo("Quit?", "Do you want to quit Kitten Assassin?", "Yes", "No", () =>
            {
                Application.Quit();
            }, null, true);
        }
	}
}
