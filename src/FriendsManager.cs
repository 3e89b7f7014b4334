using System;
using System.Collections.Generic;

/// <summary>
/// The player's Facebook friends, fetched after login, so request rows can show a friend's name and
/// picture. Listeners hear FriendsUpdated whenever the list changes.
/// </summary>
public class FriendsManager
{
	public event Action FriendsUpdated = delegate { };

	private Dictionary<string, FacebookUser> friends = new Dictionary<string, FacebookUser>();

	/// <summary>
	/// Null while the friend is unknown (list not fetched yet, or not a friend).
	/// </summary>
	public FacebookUser GetFbUser(string uid)
	{
		if (uid != null && friends.ContainsKey(uid))
		{
			return friends[uid];
		}
		return null;
	}

	public void RefreshFriends()
	{
		Facebook.instance.graphRequest("me/friends", (string error, object result) =>
		{
			if (error != null)
			{
				UtilScript.Log("FriendsManager - error getting friends: " + error);
				return;
			}

			Dictionary<string, object> root = SocialManager.instance.ParseOutRoot(result);
			if (root == null)
			{
				return;
			}

			friends.Clear();
			foreach (object o in (List<object>)root["data"])
			{
				Dictionary<string, object> dict = o as Dictionary<string, object>;
				if (dict == null || !dict.ContainsKey("id"))
				{
					continue;
				}
				FacebookUser user = new FacebookUser();
				user.FacebookId = dict["id"] + string.Empty;
				user.FacebookName = dict.ContainsKey("name") ? dict["name"] + string.Empty : string.Empty;
				user.FacebookProfilePicURL = PictureUrl(dict);
				friends[user.FacebookId] = user;
			}
			FriendsUpdated();
		});
	}

	public void Clear()
	{
		friends.Clear();
		FriendsUpdated();
	}

	/// <summary>
	/// "picture" is either the URL itself or { "data": { "url": ... } }.
	/// </summary>
	private static string PictureUrl(Dictionary<string, object> dict)
	{
		if (!dict.ContainsKey("picture"))
		{
			return null;
		}
		Dictionary<string, object> picture = SocialManager.ToDictionary(dict["picture"]);
		if (picture == null)
		{
			return dict["picture"] as string;
		}
		Dictionary<string, object> data = picture.ContainsKey("data") ? SocialManager.ToDictionary(picture["data"]) : null;
		if (data != null && data.ContainsKey("url"))
		{
			return data["url"] as string;
		}
		return null;
	}
}
