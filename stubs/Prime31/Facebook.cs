// Stand-in for the Prime31 Social Networking plugin's Facebook side (Facebook graph requests, FacebookAndroid login, logout
// and dialogs, FacebookManager's session-opened, login-failed and dialog-completed events, Prime31.HTTPVerb). A login opens
// the session on the next frame, or fails there when the device has no network (EngineHost.InternetReachability).
// The session is a local test user with no friends, kept in
// memory for the process: the graph answers "me", "me/friends", "me/apprequests", "me/scores" (GET and POST), FQL
// (single or multi-query) from that store, and deletes (POST method=delete) an app request it knows; the friend table
// is empty, so anything selected through it is empty. Results are decoded JSON as Hashtable/ArrayList with long numbers
// (what FBScoreManager/FBScores parse); FBGiftingManager reads them through SocialManager.ParseOutRoot, which hands
// back Dictionary<string, object>/List<object>. Answers arrive on the next frame (EngineHost.Post). Dialogs are
// recorded and logged, not shown; an app-request dialog addressed to recipients ("to") is sent as a frictionless request would be:
// the request is kept and dialogCompletedWithUrlEvent reports its id and recipients. A dialog that leaves the choice
// of friends to the user (no "to") sends nothing, as the user has no friends to choose.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb { GET, POST }
}

public class Facebook
{
	public static readonly Facebook instance = new Facebook();
	public readonly string userId = "100000000000001";
	public readonly string userName = "Local Test User";
	/// <summary>The user's score for this app, as posted to me/scores (null until one is posted).</summary>
	public long? score;

	/// <summary>An app request: sent by the user (through the dialog) or to the user (SimulateIncomingRequest).</summary>
	public class AppRequest
	{
		public string id, senderUid, recipientUid, data;
		public long createdTime;
	}

	/// <summary>The app requests that exist, to or from the user; a delete removes one.</summary>
	public readonly List<AppRequest> requests = new List<AppRequest>();
	long nextRequestId = 400000000000001;

	internal AppRequest AddRequest(string senderUid, string recipientUid, string data)
	{
		AppRequest request = new AppRequest
		{
			id = (nextRequestId++).ToString(),
			senderUid = senderUid,
			recipientUid = recipientUid,
			data = data,
			createdTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
		};
		requests.Add(request);
		return request;
	}

	/// <summary>Test-only: a friend's app request (with the payload the friend's game put in "data") arrives in the
	/// user's inbox. Returns its request id.</summary>
	public string SimulateIncomingRequest(string friendUid, string data)
	{
		return AddRequest(friendUid, userId, data).id;
	}

	public void graphRequest(string path, Action<string, object> completionHandler)
	{
		graphRequest(path, Prime31.HTTPVerb.GET, null, completionHandler);
	}

	public void graphRequest(string path, Prime31.HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		string error = null;
		object result = null;
		try { result = Answer(path.Trim('/'), verb, parameters ?? new Dictionary<string, object>()); }
		catch (Exception e) { error = e.Message; }
		if (completionHandler != null)
			EngineHost.Post(() => completionHandler(error, result));
	}

	object Answer(string path, Prime31.HTTPVerb verb, Dictionary<string, object> parameters)
	{
		if (verb == Prime31.HTTPVerb.POST)
		{
			long value;
			if (path == "me/scores" && parameters.ContainsKey("score") && long.TryParse(parameters["score"] + string.Empty, out value))
			{
				score = value;
				return true;
			}
			if (parameters.ContainsKey("method") && parameters["method"] + string.Empty == "delete")
			{
				if (requests.RemoveAll(r => r.id == path && (r.recipientUid == userId || r.senderUid == userId)) == 0)
					throw new Exception("(#803) Some of the aliases you requested do not exist: " + path);
				return true;
			}
			throw new Exception("(#100) Unsupported post request: " + path);
		}
		switch (path)
		{
			case "me": return Obj("id", userId, "name", userName);
			case "me/friends": return Obj("data", new ArrayList());
			case "me/apprequests":
				ArrayList inbox = new ArrayList();
				foreach (AppRequest r in requests)
					if (r.recipientUid == userId)
						inbox.Add(Obj("id", r.id, "from", Obj("id", r.senderUid), "data", r.data, "created_time", r.createdTime));
				return Obj("data", inbox);
			case "me/scores":
				return Obj("data", score.HasValue ? Arr(Obj("score", score.Value, "user", Obj("id", userId, "name", userName))) : new ArrayList());
			case "fql":
				string q = (parameters.ContainsKey("q") ? parameters["q"] + string.Empty : string.Empty).Trim();
				if (!q.StartsWith("{"))
					return Obj("data", Rows(q));
				ArrayList sets = new ArrayList();
				using (JsonDocument doc = JsonDocument.Parse(q))
					foreach (JsonProperty query in doc.RootElement.EnumerateObject())
						sets.Add(Obj("name", query.Name, "fql_result_set", Rows(query.Value.GetString())));
				return Obj("data", sets);
		}
		throw new Exception("(#803) Some of the aliases you requested do not exist: " + path);
	}

	/// <summary>FQL rows of the queried table that belong to the user (selected with me()); the friend table is empty.</summary>
	ArrayList Rows(string query)
	{
		Match from = Regex.Match(query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase);
		if (!from.Success)
			throw new Exception("(#601) Parser error: " + query);
		if (Regex.IsMatch(query, @"\bFROM\s+friend\b", RegexOptions.IgnoreCase) || !query.Contains("me()"))
			return new ArrayList();
		switch (from.Groups[1].Value.ToLowerInvariant())
		{
			case "user": return Arr(Obj("uid", long.Parse(userId), "name", userName));
			case "score": return score.HasValue ? Arr(Obj("user_id", userId, "value", score.Value)) : new ArrayList();
			case "apprequest":
				// now() comes back in the column FQL names "anon".
				ArrayList rows = new ArrayList();
				foreach (AppRequest r in requests)
					if (r.recipientUid == userId)
						rows.Add(Obj("anon", DateTimeOffset.UtcNow.ToUnixTimeSeconds(), "recipient_uid", r.recipientUid,
							"sender_uid", r.senderUid, "data", r.data, "request_id", r.id));
				return rows;
			default: return new ArrayList();
		}
	}

	static Hashtable Obj(params object[] keysAndValues)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i < keysAndValues.Length; i += 2)
			table[keysAndValues[i]] = keysAndValues[i + 1];
		return table;
	}

	static ArrayList Arr(params object[] items) { return new ArrayList(items); }
}

public static class FacebookAndroid
{
	public static void loginWithReadPermissions(string[] permissions)
	{
		Debug.Log("FacebookAndroid - login asking for " + string.Join(", ", permissions));
		if (Application.internetReachability == NetworkReachability.NotReachable)
			EngineHost.Post(() => FacebookManager.OnLoginFailed("network unreachable"));
		else
			EngineHost.Post(FacebookManager.OnSessionOpened);
	}

	public static void logout() { Debug.Log("FacebookAndroid - logout"); }

	/// <summary>Every dialog asked for, in order: its kind ("apprequests", "feed", ...) and its parameters.</summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> shownDialogs = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public static void showDialog(string dialogType, Dictionary<string, string> options)
	{
		shownDialogs.Add(new KeyValuePair<string, Dictionary<string, string>>(dialogType, options));
		Debug.Log("FacebookAndroid - showDialog " + dialogType + (options == null ? string.Empty : ": " + string.Join(", ", options)));
		string to;
		if (dialogType != "apprequests" || options == null || !options.TryGetValue("to", out to) || string.IsNullOrEmpty(to))
			return;
		string data;
		options.TryGetValue("data", out data);
		string[] recipients = to.Split(',');
		string id = null;
		foreach (string recipient in recipients)
		{
			Facebook.AppRequest request = Facebook.instance.AddRequest(Facebook.instance.userId, recipient, data);
			if (id == null)
				id = request.id;
			else
				request.id = id;
		}
		string url = "fbconnect://success?request=" + id;
		for (int i = 0; i < recipients.Length; i++)
			url += "&to%5B" + i + "%5D=" + recipients[i];
		EngineHost.Post(() => FacebookManager.OnDialogCompletedWithUrl(url));
	}
}

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<string> loginFailedEvent;

	internal static void OnSessionOpened() { sessionOpenedEvent?.Invoke(); }
	internal static void OnLoginFailed(string error) { loginFailedEvent?.Invoke(error); }

	/// <summary>A dialog finished; the url carries its result (for an app request: request=ID&amp;to[i]=UID).</summary>
	public static event Action<string> dialogCompletedWithUrlEvent;

	internal static void OnDialogCompletedWithUrl(string url) { dialogCompletedWithUrlEvent?.Invoke(url); }
}
