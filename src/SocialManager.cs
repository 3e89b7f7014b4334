using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Facebook and Twitter for both games: login state, sharing, invites, and the ruby-gifting
/// requests (through FBGiftingManager). The login is kept here and survives a restart; after login
/// the player's id and name come from the graph ("me") and the friends from "me/friends".
/// </summary>
public class SocialManager : MonoBehaviour
{
	public static SocialManager instance;

	public FriendsManager friendsManager = new FriendsManager();

	[HideInInspector]
	public string myFbID = string.Empty;
	[HideInInspector]
	public string myFbName = string.Empty;

	/// <summary>
	/// Optional: the connect screen PromptFbConnect opens; without one it logs in directly.
	/// </summary>
	public FBConnectScreen connectScreen;
	public string connectMessage = "Connect with your friends!";

	private const string FB_CONNECTED_KEY = "fbCnctd";

	private bool isConnected = false;

	// What runs once the login that is on its way opens the session.
	private Action pendingLogin;

	void Awake()
	{
		instance = this;
		isConnected = KeychainPrefs.GetInt(FB_CONNECTED_KEY, 0) == 1;
		FacebookManager.dialogCompletedWithUrlEvent += DialogCompleted;
		FacebookManager.sessionOpenedEvent += SessionOpened;
		FacebookManager.loginFailedEvent += LoginFailed;
	}

	void OnDestroy()
	{
		FacebookManager.dialogCompletedWithUrlEvent -= DialogCompleted;
		FacebookManager.sessionOpenedEvent -= SessionOpened;
		FacebookManager.loginFailedEvent -= LoginFailed;
	}

	/// <summary>
	/// A dialog finished; when it sent app requests (its url carries the request id), the gifting
	/// manager consumes the requests it answered. Only the current instance passes it on.
	/// </summary>
	private void DialogCompleted(string url)
	{
		if (instance == this && url.Contains("request=") && FBGiftingManager.instance != null)
		{
			FBGiftingManager.instance.RequestsSent(url);
		}
	}

	void Start()
	{
		if (isConnected)
		{
			LoadUser();
		}
	}

	public bool IsConnectedToFB()
	{
		return isConnected;
	}

	/// <summary>
	/// onLogin (may be null) runs once the session is open: right away when already connected,
	/// otherwise when the SDK answers that it opened the session. A failed login drops it.
	/// </summary>
	public void DoFacebookLogin(Action onLogin)
	{
		if (isConnected)
		{
			if (onLogin != null)
			{
				onLogin();
			}
			return;
		}

		UtilScript.Log("SocialManager.DoFacebookLogin");
		pendingLogin += onLogin;
		FacebookAndroid.loginWithReadPermissions(new string[] { "email" });
	}

	private void LoginFailed(string error)
	{
		UtilScript.Log("SocialManager - Facebook login failed: " + error);
		pendingLogin = null;
	}

	private void SessionOpened()
	{
		if (isConnected)
		{
			return;
		}
		isConnected = true;
		KeychainPrefs.SetInt(FB_CONNECTED_KEY, 1);
		KeychainPrefs.Save();
		Action onLogin = pendingLogin;
		pendingLogin = null;

		LoadUser();
		StatsTracking.logEvent("FbConnect", "Connected", "Yes");

		FBScoreManager scoreManager = GetComponent<FBScoreManager>();
		if (scoreManager != null)
		{
			scoreManager.ConnectedToFacebook();
		}
		if (FBRequestConnectButton.instance != null)
		{
			FBRequestConnectButton.instance.Refresh();
		}
		if (onLogin != null)
		{
			onLogin();
		}
	}

	private void LoadUser()
	{
		Facebook.instance.graphRequest("me", (string error, object result) =>
		{
			Dictionary<string, object> me = ToDictionary(result);
			if (error != null || me == null)
			{
				UtilScript.Log("SocialManager - error getting user: " + error);
				return;
			}
			myFbID = me.ContainsKey("id") ? me["id"] + string.Empty : string.Empty;
			myFbName = me.ContainsKey("name") ? me["name"] + string.Empty : string.Empty;
		});
		friendsManager.RefreshFriends();
	}

	public void DoFacebookLogout(Action onLogout)
	{
		UtilScript.Log("SocialManager.DoFacebookLogout");
		FacebookAndroid.logout();
		isConnected = false;
		myFbID = string.Empty;
		myFbName = string.Empty;
		KeychainPrefs.SetInt(FB_CONNECTED_KEY, 0);
		KeychainPrefs.Save();
		friendsManager.Clear();
		StartCoroutine(FinishLogout(onLogout));
	}

	private IEnumerator FinishLogout(Action onLogout)
	{
		yield return null;
		if (onLogout != null)
		{
			onLogout();
		}
	}

	/// <summary>
	/// Opens the connect screen with msg (or the default message); without a connect screen it
	/// logs in straight away.
	/// </summary>
	public void PromptFbConnect(object msg)
	{
		if (connectScreen != null)
		{
			connectScreen.Activate(msg != null ? msg.ToString() : connectMessage, IsConnectedToFB());
		}
		else
		{
			DoFacebookLogin(null);
		}
	}

	/// <summary>
	/// Logs in if needed, then opens the feed dialog to share the game.
	/// </summary>
	public void DoFacebookLoginAndPost(bool fromMainMenu)
	{
		DoFacebookLogin(delegate
		{
			StatsTracking.logEvent("FbShare", "From", fromMainMenu ? "MainMenu" : "ConnectScreen");
			PostToFeed("Come play with me!", "I'm playing on my phone, come and join me!");
		});
	}

	public void DoFacebookInvite()
	{
		DoFacebookLogin(delegate
		{
			Dictionary<string, string> fbdict = new Dictionary<string, string>();
			fbdict.Add("message", "Come play with me!");
			FacebookAndroid.showDialog("apprequests", fbdict);
		});
	}

	/// <summary>
	/// Opens the game's Twitter page.
	/// </summary>
	public void DoTweet(object msg)
	{
		Application.OpenURL(GameConfig.GetLink(GameConfig.WEB_LINKS.TWITTER));
	}

	public void ShareHighScore(int score)
	{
		DoFacebookLogin(delegate
		{
			FBScoreManager scoreManager = GetComponent<FBScoreManager>();
			if (scoreManager != null)
			{
				scoreManager.ReportScore(score);
			}
			PostToFeed("New best score!", "I just scored " + score + " points! Can you beat it?");
		});
	}

	public void ShareWeaponLevelUp(string weaponName, int level)
	{
		DoFacebookLogin(delegate
		{
			PostToFeed(weaponName + " level " + level + "!", "My " + weaponName + " just reached level " + level + "!");
		});
	}

	public void RequestGemsFromFriends()
	{
		if (FBGiftingManager.instance != null)
		{
			FBGiftingManager.instance.RequestGemsFromFriends();
		}
	}

	/// <summary>
	/// Fetches the pending ruby requests when connected. When not connected there is nothing to
	/// fetch: listeners are told the check is done, so panels refresh and drop their progress dialog.
	/// </summary>
	public void CheckForRequests()
	{
		if (FBGiftingManager.instance == null)
		{
			return;
		}
		if (!isConnected)
		{
			FBGiftingManager.OnCheckRequestFinished();
			return;
		}
		FBGiftingManager.instance.CheckForRequests();
	}

	/// <summary>
	/// Deletes an app request on the graph; FBGiftingManager counts each completion.
	/// </summary>
	public void DeleteRequest(string requestId)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{"method", "delete"},
		};
		Facebook.instance.graphRequest(requestId, HTTPVerb.POST, parameters, (string error, object result) =>
		{
			if (error != null)
			{
				UtilScript.Log("SocialManager.DeleteRequest " + requestId + " failed: " + error);
			}
			if (FBGiftingManager.instance != null)
			{
				FBGiftingManager.instance.GraphApiCompleted();
			}
		});
	}

	/// <summary>
	/// A graph result with a "data" list, as Dictionary / List&lt;object&gt;; null when it has
	/// another shape.
	/// </summary>
	public Dictionary<string, object> ParseOutRoot(object result)
	{
		Dictionary<string, object> root = ToDictionary(result);
		if (root == null || !root.ContainsKey("data") || !(root["data"] is List<object>))
		{
			UtilScript.Log("SocialManager.ParseOutRoot - unexpected result: " + result);
			return null;
		}
		return root;
	}

	/// <summary>
	/// Graph results come as Hashtable/ArrayList or Dictionary/List depending on the plugin; this
	/// gives Dictionary&lt;string, object&gt; with List&lt;object&gt; all the way down.
	/// </summary>
	public static Dictionary<string, object> ToDictionary(object result)
	{
		return Normalize(result) as Dictionary<string, object>;
	}

	private static object Normalize(object o)
	{
		IDictionary dict = o as IDictionary;
		if (dict != null)
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			foreach (DictionaryEntry e in dict)
			{
				d[e.Key + string.Empty] = Normalize(e.Value);
			}
			return d;
		}
		IList list = o as IList;
		if (list != null)
		{
			List<object> l = new List<object>();
			foreach (object item in list)
			{
				l.Add(Normalize(item));
			}
			return l;
		}
		return o;
	}

	private void PostToFeed(string name, string description)
	{
		// The links come from the remote settings when they are there.
		FetchSettings settings = FetchSettings.GetInstance;
		string link = GameConfig.GetLink(GameConfig.WEB_LINKS.FACEBOOK);
		string picture = string.Empty;
		if (settings != null)
		{
			link = settings.GetSetting<string>(link, new string[] { "socialDetails", "fbURL" });
			picture = settings.GetSetting<string>(picture, new string[] { "socialDetails", "defaultBearImg" });
		}

		Dictionary<string, string> fbdict = new Dictionary<string, string>();
		fbdict.Add("link", link);
		if (!string.IsNullOrEmpty(picture))
		{
			fbdict.Add("picture", picture);
		}
		fbdict.Add("name", name);
		fbdict.Add("description", description);
		FacebookAndroid.showDialog("feed", fbdict);
	}
}
