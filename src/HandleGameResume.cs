using UnityEngine;
using System.Collections;

public class HandleGameResume : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		if(instance == null)
		{
			instance = this;
		}
	}

	
    /// <summary>
    /// Runs as a coroutine so the resume path can wait frames; the LoadScene jump happens on both
    /// pause and resume.
    /// </summary>
    IEnumerator OnApplicationPause (bool paused)
	{
        // If we get paused before loading scene has started, just go to it directly
        if(null == Singleton<LoadingScript>.GetInstance && "MainMenu" == Application.loadedLevelName) {
            Application.LoadLevel("LoadScene");
        }

		if(!paused)
		{
            // Wait a couple of frames after resuming
            for (int i = 0; i < 2; i++)
            {
                yield return null;
            }

			// If we're using Yerdy, go ahead and pull out any pending messages
			if(YerdyHandler.Instance != null && YerdyHandler.Instance.IsMessageAvailable())
			{
                // Assumes LoadingScript exists here; null would throw when a message is pending.
                Singleton<LoadingScript>.GetInstance.RunAds(false);
			}
			else if(YerdyHandler.Instance == null)
			{
				Debug.LogWarning("No FLIP Handler setup to run pull messaging");
			}
		}
		
        if (firstStart)
        {
            firstStart = false;
        }
    }

	
	public static HandleGameResume instance;	
	bool firstStart = true;
}
