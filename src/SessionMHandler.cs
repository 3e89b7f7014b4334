using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#if UNITY_ANDROID
#endif

public class SessionMHandler : MonoBehaviour, ISessionMCallback
{
	private const string SessionMEligibleKey = "SessionMEligibleKey";
	private const string BatchedActionPrefsPrefix = "SessionMBatched.";
	public const string KILLED_BIRD = "kill_bird";
	public const string DAILY_TAP_IN = "visit";
	public const string BUY_CATNIP = "buy_catnip";
	public const string COMPLETED_NEW_LEVEL = "complete_new_level";
	public const string PLAY_LEVEL = "play_level";
	
	public class BatchedAction
	{
		public string Action;
		public int Interval;
		
		public BatchedAction(string action, int interval)
		{
			Action = action;
			Interval = interval;
		}
	}
	
	public static System.Action AvailabilityChanged = delegate {};
	public static System.Action AchievementEarned = delegate {};
	public static bool debugSessionM = true;
	
	private bool bannerVisibleWhenPresented = false;
	private static SessionMHandler sharedInstance = null;
	private IAchievementData currentUnclaimedAchievement;
	private static SessionM sharedSessionM = null;
	private bool tapInRunning = false;
	private static bool SessionMStarted = false; // set from the NotifySessionStateChanged callback
	
	public static SessionMHandler Instance
	{
		get
		{
			return sharedInstance;
		}
	}
	
	public static void MaybeDo(System.Action<SessionM> action)
	{
		Debug.Log("*SessionM: IsCloudEnabled() -> " + IsCloudEnabled() + "\nsharedSessionM -> " + (sharedSessionM != null) );
		if (IsCloudEnabled() == true && sharedSessionM != null)
		{
			action.Invoke(sharedSessionM);
		}
	}
	
	public static SessionM SharedSessionM
	{
		get {
			return sharedSessionM;
		}
	}
	
	public static bool SessionMActive
	{
		get
		{
			return IsCloudEnabled() && IsSessionMStarted();
		}
	}
	
	public static bool SessionMButtonVisible
	{
		get
		{
			// Only show the button to eligible users.
			if(!SessionMActive)
				return false;
			
			if(KeychainPrefs.GetInt(SessionMHandler.SessionMEligibleKey, 0)==0)
				return false;
			
			return true;
		}
	}
	
	private static bool IsSessionMStarted()
	{
		if (sharedSessionM != null)
		{
			SessionState state = sharedSessionM.GetSessionState();
			if (debugSessionM)
				Debug.Log("[SessionMHandler] session state = " + state.ToString());
			return state == SessionState._SESSION_ACTIVE;
		}
		
		if (debugSessionM)
			Debug.Log("[SessionMHandler] sharedSession is null, couldn't determine session state");
		return false;
	}
	
	public static bool IsCloudEnabled()
	{
		FetchSettings settings = FetchSettings.GetInstance;
		
		if (settings == null)
		{
			if (debugSessionM)
				Debug.Log("[SessionM] settings is null, thus sessionM disabled");
			return false;
		}
		
		bool ret = settings.GetSetting<bool>(false, new[]{"SessionMEnabled"});
		if (debugSessionM)
			Debug.Log("[SessionM] settings NOT null, sessionM enabled = " + ret );
		return ret;
	}
	
	
	void Awake()
	{
		if(sharedInstance != null)
		{
			Destroy(this.gameObject);
			return;
		}
		
		// persists across scenes, because we want to receive
		// state changes from sessionM
		DontDestroyOnLoad(this);
		sharedInstance = this;
	}
	
	void Start()
	{
		// can't talk to SessionM from Awake z.b. since initialization needs to call
		// Java code asynchronously in a different execution thread
		sharedSessionM = SessionM.GetInstance();
		if(debugSessionM)
			Debug.Log("SessionMHandler - Start(): sharedSessionM object null? " + (sharedSessionM == null));
		
		if(debugSessionM)
			Debug.Log("SessionMHandler - Start(): set callback to " + this.name);
		sharedSessionM.SetCallback(this);
		
		
		FetchSettings.SettingsChangedEvent += delegate {
			AvailabilityChanged.Invoke();
		};
		
		AvailabilityChanged.Invoke();
		
		StartCoroutine(KeepTryingTapIn());
	}
	
	void OnApplicationPause(bool pause)
	{
		if(debugSessionM)
			Debug.Log("SessionMHandler - OnApplicationPause");
		if(!pause)
		{
			if(debugSessionM)
				Debug.Log("SessionMHandler - start coroutine to wait for sessionM and record tap in");
			
			StartCoroutine(KeepTryingTapIn());
		}
		else
		{
			tapInRunning = false;
		}
	}
	
	private IEnumerator KeepTryingTapIn(float wait = 2.0f)
	{
		if (tapInRunning == true)
		{
			yield break;
		}
	}
	
	public void LogAction(string actionName) {
		MaybeDo(sessionM => {
			sessionM.LogAction(actionName);
		});
	}

	public void LogAction(BatchedAction action) 
	{
		if (!IsCloudEnabled()) return;
		string prefsKey = BatchedActionPrefsPrefix + action.Action;

		int count = KeychainPrefs.GetInt(prefsKey) + 1;
		
		if (count >= action.Interval)
		{
			// 0 out prefs
			KeychainPrefs.SetInt(prefsKey, 0);
			MaybeDo(sessionM => {
				sessionM.LogAction(action.Action);
			});
		}
		else
		{
			KeychainPrefs.SetInt(prefsKey, count);
		}
	}
	
	
	public int GetUnclaimedAchievementCount() {
		int retVal = 0;
		MaybeDo(sessionM => {
			retVal = sessionM.GetUnclaimedAchievementCount();
		});
		return retVal;
	}
	
	public bool ShowBannerIfAvailable()
	{
		if (SessionMActive)
		{

			if (SessionMHandler.SharedSessionM.IsActivityPresented())
			{
				return false;
			}
			
			// if we haven't seen an unclaimed achievement/portal,
			// we shouldn't show the Banner Activity
			if (currentUnclaimedAchievement == null)
			{
				return false;
			}
			
			currentUnclaimedAchievement = null;	
			Debug.Log("Showing sessionM banner...");
			try
			{
				SessionMHandler.SharedSessionM.PresentActivity(ActivityType._BANNER);
			}
			catch (System.Exception)
			{
				StatsTracking.logEvent("SessionMCrash averted");
			}
			return true;
		}
		return false;
	}
	
	public void ShowPortal()
	{
		MaybeDo(sessionM => 
		{
			SharedSessionM.PresentActivity(ActivityType._PORTAL);
		});
	}
	
	
	
	
	
	
	
	////////////////  SessionM Delegate/callbacks  ///////////////
	
	public void NotifySessionStateChanged(ISessionM sessionM,  SessionState state)
	{
		if(debugSessionM)
			Debug.Log("[SessionM] NotifySessionStateChanged(ISessionM, state = " + state.ToString() + ")");
		SessionMStarted = state != SessionState._SESSION_DISABLED;
		
		if(state==SessionState._SESSION_ACTIVE)
		{
			// make this user eligible for future sessions.
			KeychainPrefs.SetInt(SessionMEligibleKey, 1);
		}
		
		AvailabilityChanged.Invoke();
	}
	
	public void NotifySessionError(ISessionM sessionM, int code, string description)
	{
		if(debugSessionM)
			Debug.Log("[SessionM] NotifySessionError(ISessionM, code = " + code + ", description = " + description + ")");
	}
	
	public void NotifyActivityPresented(ISessionM sessionM, ActivityType type)
	{
		if(debugSessionM)
			Debug.Log("[SessionM] NotifyActivityPresented(ISessionM, type = " + type.ToString() + ")");
	}
	
	public void NotifyActivityDismissed(ISessionM sessionM, ActivityType type)
	{
		if(debugSessionM)
			Debug.Log("[SessionM] NotifyActivityDismissed(ISessionM, type = " + type.ToString() + ")");
	}
	
	public void NotifyActivityUnavailable(ISessionM sessionM, ActivityType type)
	{
		if(debugSessionM)
			Debug.Log("[SessionM] NotifyActivityUnavailable(ISessionM, type = " + type.ToString() + ")");
	}

	public void NotifyActivityAvailable(ISessionM sessionM, ActivityType type)
	{
		if(debugSessionM)
			Debug.Log("[SessionM] NotifyActivityAvailable(ISessionM, type = " + type.ToString() + ")");

		if (type == ActivityType._BANNER && IsCloudEnabled())
		{
			if (sessionM.IsActivityPresented()) 
			{
				return;
			}
				sessionM.PresentActivity(ActivityType._BANNER);
		}
	}
	
	public void NotifyUserInfoChanged(ISessionM sessionM, IDictionary<string,object> info)
	{
		string infoStr = string.Empty;
		foreach(KeyValuePair<string,object> pair in info)
			infoStr += ("\t" + pair.Key + ": " + pair.Value + "\n");
		
		if(debugSessionM)
			Debug.Log("[SessionM] NotifyUserInfoChanged(ISessionM, info) :\n" + infoStr);
		
		// track all eligible users, in player prefs.  We need to do this
		// because we're not guaranteed to get a notification about the 
		// eligible flag until AFTER the portal/banner is shown.
		object obj;
		if(info.TryGetValue("eligible", out obj) && obj is bool)
		{
			bool isEligible = (bool)obj;
			
			UtilScript.Log("[SessionM] IsEligible = " + isEligible);
			KeychainPrefs.SetInt(SessionMHandler.SessionMEligibleKey, isEligible ? 1 : 0);
		}
	
		// raise availability changed notification because now sessionM becomes enabled.
		AvailabilityChanged.Invoke();
	}
	
	public void NotifyUnclaimedAchievementDataUpdated(ISessionM sessionM, IAchievementData achievementData)
	{
		if (achievementData != null && achievementData.IsCustom() == false)
		{
			// we want to continue displaying the latest non-custom achievement
			currentUnclaimedAchievement = achievementData;
		}
		
		if (!IsCloudEnabled() || !SessionMButtonVisible)
		{
			return;
		}
		
		if (ShowBannerIfAvailable())
		{
			AchievementEarned.Invoke();
		}

	}

	public void NotifyUserAction (ISessionM sessionM, UserAction userAction, IDictionary<string, object> data)
	{
		
	}
	
	bool GetAndroidUserEligibility()
	{
#if UNITY_ANDROID
		using (var sessionMClass = new AndroidJavaClass("com.sessionm.api.SessionM"))
		{
			using (var sessionM = sessionMClass.CallStatic<AndroidJavaObject>("getInstance"))
			{
				var sessionMUser = sessionM.Call<AndroidJavaObject>("getUser");
				if (sessionMUser != null)
				{
					var userString = sessionMUser.Call<string>("toString");
					sessionMUser.Dispose();

					if (userString != null && userString.Contains("\"eligible\":true"))
						return true;
				}				
			}
		}
#endif
		return false;		
	}
}
