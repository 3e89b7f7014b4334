// Stand-in for the Prime31 Social Networking plugin's Facebook side (Facebook graph requests, FacebookAndroid dialogs,
// Prime31.HTTPVerb). The session is a local test user with no friends, kept in memory for the process: the graph
// answers "me", "me/friends", "me/apprequests", "me/scores" (GET and POST) and FQL (single or multi-query) from that
// store; the friend table is empty, so anything selected through it is empty. Results are decoded JSON as
// Hashtable/ArrayList with long numbers (what FBScoreManager/FBScores parse); FBGiftingManager reads them through
// SocialManager.ParseOutRoot, which hands back Dictionary<string, object>/List<object>. Answers arrive on the next
// frame (EngineHost.Post). Dialogs are recorded, not shown.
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
				throw new Exception("(#803) Some of the aliases you requested do not exist: " + path);
			throw new Exception("(#100) Unsupported post request: " + path);
		}
		switch (path)
		{
			case "me": return Obj("id", userId, "name", userName);
			case "me/friends": return Obj("data", new ArrayList());
			case "me/apprequests": return Obj("data", new ArrayList());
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
	/// <summary>Every dialog asked for, in order: its kind ("apprequests", "feed", ...) and its parameters.</summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> shownDialogs = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public static void showDialog(string dialogType, Dictionary<string, string> options)
	{
		shownDialogs.Add(new KeyValuePair<string, Dictionary<string, string>>(dialogType, options));
	}
}
