/*
 * Shows a loading screen while coroutine operations run, counting them so the screen stays up
 * until the last one finishes. A wrapper coroutine raises the count before each operation and
 * lowers it after. A watchdog started alongside lets a touch clear every pending operation if one
 * has not finished after eight seconds. ChangeStyle switches between the splash look and the
 * spinner-only look by enabling one of two behaviour sets.
 */
using UnityEngine;
using System.Collections;

public class LoadingPanel : MonoBehaviour
{
	public static LoadingPanel instance;
	private const float OPERATION_TIMEOUT = 8.0f;
	private int loadingOperations = 0;
	private bool ignoreNextOnEnable = false;
	private bool touchKillsLoading = false;
	
	public MonoBehaviour[] splashStyleBehaviours;
	public MonoBehaviour[] adsStyleBehaviours;
	
	public enum Style
	{
		Splash, //displays the splash screen
		Ads    //displays only the spinner
	};
	
	/// <summary>
	/// Empty delegates, so invoking them needs no null check unless they are set to null.
	/// </summary>
	public System.Action OnLoadingBegin = delegate { return; };
	public System.Action OnLoadingFinish = delegate { return; };
	
	void Awake()
	{
		instance = this;
		ChangeStyle(LoadingPanel.Style.Splash);
	}
	
	void OnEnable()
	{
	}
	
	private void Update()
	{
		// Once the watchdog has fired, any touch drops the count to zero, which hides the screen
		// even if operations are still running.
		if(touchKillsLoading && Input.touchCount > 0)
		{
			while(loadingOperations > 0)
				DecrementOperations();
		}
	}
	
	/// <summary>
	/// LoadSplash is called once per splash behaviour, so with an empty array it is not called at
	/// all.
	/// </summary>
	public void ChangeStyle(LoadingPanel.Style newStyle)
	{
		foreach(MonoBehaviour mb in splashStyleBehaviours)
		{
			if(newStyle == Style.Splash)
			{
				mb.enabled = true;
				
				if(LoadingScript.GetInstance != null)
					LoadingScript.GetInstance.LoadSplash(true);
			}
			else
			{
				mb.enabled = false;
				
				if(LoadingScript.GetInstance != null)
					LoadingScript.GetInstance.LoadSplash(false);
			}
		}
		
		foreach(MonoBehaviour mb in adsStyleBehaviours)
		{
			mb.enabled = (newStyle == Style.Ads);
		}
	}
	
	public void ShowWithOperation(System.Collections.IEnumerator operation)
	{
		if(!gameObject.active)
		{
			ignoreNextOnEnable = true;
			NGUITools.SetActive(gameObject, true);
			
			LoadingScript.GetInstance.LoadSplash(true);
		}
			
		OperationStatus status = new OperationStatus();
		
		//wait and disable loading when loading operation is finished
		SafeCoroutineRunner.instance.StartCoroutine(RunOperation(operation, status));
		
		SafeCoroutineRunner.instance.StartCoroutine(EnsureOperationQuits(status));
	}
	
	///  this method makes sure a loading operation doesn't run more than a certain amount of time.
	///  shouldn't be necessary.
	private IEnumerator EnsureOperationQuits(OperationStatus status)
	{
		float startTime = Time.realtimeSinceStartup;
		while(Mathf.Abs(Time.realtimeSinceStartup - startTime) < OPERATION_TIMEOUT)
		{
			yield return null;
		}
		
		if(!status.isCompleted)
		{
			touchKillsLoading = true;
		}
	}
	
	private void IncrementOperations()
	{
		loadingOperations++;
		
		// Only the step from 0 to 1 shows the screen and fires OnLoadingBegin; nested operations
		// just add to the count.
		if(loadingOperations == 1)
		{
			LoadingScript.GetInstance.Display(true);
			OnLoadingBegin();
		}
	}
	
	private void DecrementOperations()
	{
		loadingOperations--;
		
		if(loadingOperations == 0)
		{
			touchKillsLoading = false;
			
			LoadingScript.GetInstance.Display(false);
			
			if(OnLoadingFinish != null)
				OnLoadingFinish();
		}
		else if(loadingOperations < 0)
		{
			loadingOperations = 0;
		}
	}
	
	private IEnumerator RunOperation(System.Collections.IEnumerator operation, OperationStatus status)
	{
		IncrementOperations();
		
		// The operation itself runs on this panel, while the wrapper runs on SafeCoroutineRunner.
		yield return StartCoroutine(operation);
		
		status.isCompleted = true;
		
		DecrementOperations();
	}
	
	private class OperationStatus
	{
		public bool isCompleted = false;
	}
}
