using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds the gifting state for one scene: received gifts, pending friend requests, a persisted list
/// of friends who can be gifted, and per-sender cooldowns kept in KeychainPrefs.
/// </summary>
public class FBGiftingManager : MonoBehaviour
{
    public static FBGiftingManager instance;

    /// <summary>
    /// Starts as an empty delegate so it can be invoked with no subscribers. The panel subscribes
    /// in Start and unsubscribes in OnDestroy.
    /// </summary>
    public static System.Action OnCheckRequestFinished = delegate { };

    SocialManager socialManager = null;

    /// <summary>
    /// Recorded when a dialog opens and read by RequestsSent, which is what decides which local
    /// requests get consumed after the dialog.
    /// </summary>
    private FBGiftingManager.RequestType lastRequestDialogType = FBGiftingManager.RequestType.NONE;
    /// <summary>
    /// Empty means the last dialog went to a whole list of friends. A value means it went to that
    /// single friend.
    /// </summary>
    private string lastUserId = string.Empty;

    [HideInInspector]
    public bool pendingRequestRefresh = false;

    //  list of rubies requests from friends I know need gifts
    public List<RequestDetails> pendingRubyGifts = new List<RequestDetails>();

    //  list of friend requests from friends I don't know need gifts
    public List<RequestDetails> pendingRubyRequests = new List<RequestDetails>();

    private List<UILabel> requestBadgeLabels = new List<UILabel>();

    private const string REPLY_RUBY = "REPLY_GEMS";
    private const string RETURN_GIFT_FRIENDS_PARAM = "RetGiftFriends";
    private const string SEND_RUBY = "SENT_GEMS";
    private const string REQUEST_RUBY = "REQUEST_GEMS";
    /// <summary>
    /// Counts DeleteRequest calls started by RequestsSent. GraphApiCompleted compares deletesToDate
    /// against it to refresh early.
    /// </summary>
    private int deletesRequired = 0;
    private int deletesToDate = 0;
    /// <summary>
    /// ValidateRequest multiplies the hoursBetweenGifts setting by this value, because the request
    /// times it compares are in seconds.
    /// </summary>
    private double hourInSeconds = 60*60;

    public class RequestDetails
    {
        public RequestType type;
        public string senderUid;
        public string requestId;
        public string friendName;
        public double unixTime;

    }

    /// <summary>
    /// Filled during one ProcessRequests pass and cleared at its start through ResetValidation. It
    /// keeps each sender to one request of each type.
    /// </summary>
    private Dictionary<string, Dictionary<RequestType, RequestDetails>> fbIdToRequests =  new Dictionary<string, Dictionary<RequestType, RequestDetails>>();

    void Awake()
    {
        instance = this;
    }
    
    void Start()
    {
        socialManager = SocialManager.instance;
    }

    public void AddBadgeLabel(UILabel lbl)
    {
        if (!requestBadgeLabels.Contains(lbl))
            requestBadgeLabels.Add(lbl);
    }

    public void ClearRequests()
    {
        pendingRubyGifts.Clear();
        pendingRubyRequests.Clear();
    }

    public int GetRequestCount() {
        // Reads through the static instance rather than this object, so it counts the live
        // manager's lists.
        return instance.pendingRubyGifts.Count + instance.pendingRubyRequests.Count;
    }

    public void RequestGemsFromFriends()
    {
        if (!socialManager.IsConnectedToFB())
        {
            UtilScript.Log("Facebook session not valid, prompt login with permissions");
            socialManager.DoFacebookLogin(RequestGemsFromFriends);
            return;
        }

        // RequestsSent ignores REQUEST_RUBY, so asking friends never consumes local requests.
        lastRequestDialogType = RequestType.REQUEST_RUBY;

        //  Facebook invite dialog
        Dictionary<string, string> fbdict = new Dictionary<string, string>();
        fbdict.Add("title", "Kitten Assassin");
        fbdict.Add("message", "Calling all Honey Co. Employees, I need more rubies!");
        fbdict.Add("link", FetchSettings.GetInstance.GetSetting<string>(GameConstants.KITTEN_ASSASSIN_URL, new string[] { "socialDetails", "fbURL" }));
        fbdict.Add("picture", FetchSettings.GetInstance.GetSetting<string>(GameConstants.KITTEN_ASSASSIN_FB_ICON_URL, new string[] { "socialDetails", "defaultBearImg" }));
        // Payload format is "ACTION,senderFbId,senderName". ProcessRequests splits it on commas
        // and reads index 2 as the name, so a name containing a comma gets cut short.
        fbdict.Add("data", REQUEST_RUBY + "," + SocialManager.instance.myFbID + "," + SocialManager.instance.myFbName);
		
        pendingRequestRefresh = false;
        FacebookAndroid.showDialog("apprequests", fbdict);

        // This counter persists across sessions and is bucketed before it is logged.
        int timesOpenedToDate = KeychainPrefs.GetInt("FbRequestRubyOpened", 0);
        ++timesOpenedToDate;
        KeychainPrefs.SetInt("FbRequestRubyOpened", timesOpenedToDate);
        StatsTracking.logEvent("FbRequestRubyOpened", "TimesOpenedToDate", 
            StatsTracking.ToRange(timesOpenedToDate, StatsTracking.playTimeMinuteBuckets));
    }

    public void SendGemsToFriends(FBGiftingManager.RequestType type)
    {
        if (!socialManager.IsConnectedToFB())
        {
            UtilScript.Log("Facebook session not valid, prompt login with permissions");
            // If not logged in, this retries the same send after login.
            socialManager.DoFacebookLogin(() => SendGemsToFriends(type));
            return;
        }

        lastRequestDialogType = type;
        lastUserId = string.Empty;

        // Facebook invite dialog
        Dictionary<string, string> fbdict = new Dictionary<string, string>();
        fbdict.Add("title", "Kitten Assassin");
        fbdict.Add("message", "Have a ruby to help protect your honey!");
        fbdict.Add("link", FetchSettings.GetInstance.GetSetting<string>(GameConstants.KITTEN_ASSASSIN_FB_URL, new string[] { "socialDetails", "fbURL" }));
        fbdict.Add("picture", FetchSettings.GetInstance.GetSetting<string>("http://cdn.example/bears/GrumpyBears_Icon.png", new string[] { "socialDetails", "defaultBearImg" }));
        fbdict.Add("frictionless", "1");

        List<string> fbIds = new List<string>();
        // A reply goes to everyone with a pending request. Any other type goes to the persisted
        // giftable list. Duplicate ids are dropped in both cases.
        if (type == RequestType.REPLY_RUBY)
        {
            fbdict.Add("data", REPLY_RUBY + "," + SocialManager.instance.myFbID + "," + SocialManager.instance.myFbName);

            //  build up a comma seperated string of ID's of people I want to send a reply gift to
            foreach (RequestDetails info in pendingRubyRequests)
            {
                if (!fbIds.Contains(info.senderUid))
                    fbIds.Add(info.senderUid);
            }
        }
        else
        {
            fbdict.Add("data", SEND_RUBY + "," + SocialManager.instance.myFbID + "," + SocialManager.instance.myFbName);

            //  build up a comma seperated string of ID's of people I want to send a gift to
            foreach (RequestDetails info in GetGiftableFriends())
            {
                if (!fbIds.Contains(info.senderUid))
                    fbIds.Add(info.senderUid);
            }
        }

        // If fbIds is empty, "to" is sent as an empty string.
        fbdict.Add("to", string.Join(",", fbIds.ToArray()));

        UtilScript.Log("SendGemsToFriends, id's = " + string.Join(",", fbIds.ToArray()));
		
        pendingRequestRefresh = true;
        FacebookAndroid.showDialog("apprequests", fbdict);
    }

    public void SendGemToFriendWDialog(RequestType type, string uid)
    {
        if (!socialManager.IsConnectedToFB())
        {
            UtilScript.Log("Facebook session not valid, prompt login with permissions");
            socialManager.DoFacebookLogin(() => SendGemToFriendWDialog(type, uid));
            return;
        }

        lastRequestDialogType = type;
        lastUserId = uid;

        UtilScript.Log("SendGemToFriendWDialog: lastRequestType =" + lastRequestDialogType +  ", lastUserId: " + lastUserId);
        Dictionary<string, string> fbdict = new Dictionary<string, string>();
        fbdict.Add("title", "Kitten Assassin");
        fbdict.Add("message", "Have a ruby to help protect your honey!");
        fbdict.Add("link", FetchSettings.GetInstance.GetSetting<string>(GameConstants.KITTEN_ASSASSIN_URL, new string[] { "socialDetails", "fbURL" }));
        fbdict.Add("picture", FetchSettings.GetInstance.GetSetting<string>("http://cdn.example/bears/GrumpyBears_Icon.png", new string[] { "socialDetails", "defaultBearImg" }));
        fbdict.Add("frictionless", "1");
		
        if (type == RequestType.REPLY_RUBY)
        {
            fbdict.Add("data", REPLY_RUBY + "," + SocialManager.instance.myFbID + "," + SocialManager.instance.myFbName);
        }
        else
        {
            fbdict.Add("data", SEND_RUBY + "," + SocialManager.instance.myFbID + "," + SocialManager.instance.myFbName);
        }

        fbdict.Add("to", uid);

        pendingRequestRefresh = false;
        FacebookAndroid.showDialog("apprequests", fbdict);
    }

    public void RequestsSent(string url)
    {
        Yerdy.LogFeatureUse("facebook_send");

        // The delete counters restart for every dialog result, so completions left over from an
        // earlier batch also count toward this one.
        deletesRequired = 0;
        deletesToDate = 0;

        UtilScript.Log("RequestsSent, lastRequestType = " + lastRequestDialogType + ", last uid: " + lastUserId);

        //  once the friend requests have been sent, delete the requests since they are of no use now
        if (lastRequestDialogType == FBGiftingManager.RequestType.REPLY_RUBY)
        {
            // An empty id means the dialog went to all pending requesters, so every pending
            // request is consumed.
            if (string.IsNullOrEmpty(lastUserId))
            {
                // request to all friends
                UtilScript.Log("RequestsSent - last user id is null");
                // This iterates over a copy, because ConsumeRequest removes items from
                // pendingRubyRequests.
                List<RequestDetails> userRequests = new List<RequestDetails>(pendingRubyRequests);
                foreach (RequestDetails info in userRequests)
                {
                    UtilScript.Log("RequestsSent - deleting request " + info.requestId);

                    ++deletesRequired;
                    ConsumeRequest(info);
                }

                // This clears the received gifts, not the requests that were just consumed.
                pendingRubyGifts.Clear();
                userRequests.Clear();
            }
            else
            {
                UtilScript.Log("RequestsSent - last user id is NOT null");
                // was just single request
                foreach (RequestDetails info in pendingRubyRequests)
                {
                    UtilScript.Log("RequestsSent - looking for users request, his id " + lastUserId + ", this id: " + info.senderUid);
                    if (info.senderUid == lastUserId)
                    {
                        UtilScript.Log("RequestsSent - Found it, delete single request: " + info.requestId);

                        ++deletesRequired;
                        ConsumeRequest(info);
                        break;
                    }
                }
            }

            // A fallback refresh after 10 seconds, in case GraphApiCompleted never sees every
            // delete finish.
            StartCoroutine("RefreshTimeout");
        }
        else if (lastRequestDialogType == FBGiftingManager.RequestType.SEND_RUBY)
        {
            // Consuming SEND_RUBY entries stores the cooldown key and removes them from the
            // giftable list. No server delete is made for them.
            if (string.IsNullOrEmpty(lastUserId))
            {
                //  I attempt to send out a ruby gift to my known friends, mark these people as gifted to 
                //      so they can't be gifted to for some time
                List<RequestDetails> userRequests = new List<RequestDetails>(GetGiftableFriends());
                foreach (RequestDetails info in userRequests)
                {
                    ConsumeRequest(info);
                }
            }
            else
            {
                //  I only sent a gift to a single person, single out that mark
                RemoveFriendFromGiftable(lastUserId);
            }

            //  because of how often SENT_GEMS request objects are sent to a Facebook app when they are abandoned,
            //      i need to relaunch the a facebook request on the next login
            SocialManager.instance.CheckForRequests();
        }
    }

    /// <summary>
    /// The coroutine is started and stopped by its string name. Renaming it breaks StopCoroutine in
    /// GraphApiCompleted.
    /// </summary>
    private IEnumerator RefreshTimeout()
    {
        //  connection data not water tight in FB SDK, so.... i need a reliable way to check for requests once
        //      I'm sure it's abandoned...
        float timeOfRequestSend = Time.timeSinceLevelLoad;
        while ((Time.timeSinceLevelLoad - timeOfRequestSend) < 10.0f)
        {
            //  wait until this hopefully late timer expires
            yield return new WaitForEndOfFrame();
        }

        SocialManager.instance.CheckForRequests();
    }

    /// <summary>
    /// Counts every completed graph call. When the count reaches deletesRequired, it cancels the
    /// fallback timer and refreshes right away. The deletesRequired &gt; 0 check means an unrelated
    /// completion cannot trigger a refresh by itself.
    /// </summary>
    public void GraphApiCompleted()
    {
        ++deletesToDate;

        if (deletesRequired > 0 && deletesRequired == deletesToDate)
        {
            StopCoroutine("RefreshTimeout");
            SocialManager.instance.CheckForRequests();
            deletesRequired = 0;
            deletesToDate = 0;
        }
    }

    /// <summary>
    /// The ids are stored as one comma-joined string. Splitting an empty value gives one empty id,
    /// which GetGiftableFriends skips.
    /// </summary>
    private List<string> GetGiftableFriendIds()
    {
        string giftableFriendIds = KeychainPrefs.GetString(RETURN_GIFT_FRIENDS_PARAM);
        string[] ids = giftableFriendIds.Split(',');
        return new List<string>(ids);
    }

    public void AddFriendToGiftable(string id)
    {
        List<string> friendIds = GetGiftableFriendIds();

        // Writes only when something changed, which keeps the list free of duplicates.
        if (!friendIds.Contains(id))
        {
            friendIds.Add(id);
            KeychainPrefs.SetString(RETURN_GIFT_FRIENDS_PARAM, string.Join(",", friendIds.ToArray()));
        }
    }

    public void RemoveFriendFromGiftable(string id)
    {
        List<string> friendIds = GetGiftableFriendIds();

        if (friendIds.Contains(id))
        {
            friendIds.Remove(id);
            KeychainPrefs.SetString(RETURN_GIFT_FRIENDS_PARAM, string.Join(",", friendIds.ToArray()));
        }
    }

    public List<RequestDetails> GetGiftableFriends()
    {
        List<string> ids = GetGiftableFriendIds();

        List<RequestDetails> friends = new List<RequestDetails>();
        foreach (string id in ids)
        {
            // Skips the empty entries left by splitting and the "0" placeholder id.
            if (string.IsNullOrEmpty(id) || id == "0")
                continue;

            RequestDetails friend = new RequestDetails();
            friend.senderUid = id;
            // These entries are built locally, so requestId stays null and unixTime stays 0.
            friend.type = RequestType.SEND_RUBY;
            friends.Add(friend);
        }
        return friends;
    }

    public void CheckForRequests()
    {
        UtilScript.Log("SocialManager.CheckForRequests");

		deletesRequired = 0;
        deletesToDate = 0;
		
        // With gifting disabled, this only dismisses any progress dialog, so listeners are never
        // told that a check finished.
        if ((int)GameParameters.enableGifting == 0)
        {
            Dialog.Instance.Dismiss();
            UtilScript.Log("Facebook Gifting is Disabled");
            return;
        }

        //  Only attempt to get requests sent if connected
        if (socialManager != null && !socialManager.IsConnectedToFB())
        {
            socialManager.DoFacebookLogin(CheckForRequests);
            Dialog.Instance.Dismiss();
            return;
        }

        //  check for gift requests sent, let the ProcessRequests callback do the rest of the work
        Dictionary<string, object> graphparameters = new Dictionary<string, object>
        {
            {"q", "SELECT now(), recipient_uid, sender_uid, data, request_id FROM apprequest WHERE recipient_uid=me() and app_id = YOUR_FB_APP_ID"},
        };
       
        // The query result is handled asynchronously in ProcessRequests.
        Facebook.instance.graphRequest("fql", Prime31.HTTPVerb.GET, graphparameters, ProcessRequests);
    }

    private void ProcessRequests(string error, object result)
    {
        UtilScript.Log("SocialManager.ProcessRequests Facebook graph SENT_GEMS request came back:");

        if (error != null)
        {
            Dialog.Instance.Dismiss();
            Debug.LogError("ERROR: " + error);
        }
        else
        {
            // The duplicate check is rebuilt on each fetch, so a request seen in an earlier fetch
            // is not counted as a duplicate now.
            ResetValidation();

            if (GameConstants.VERBOSE_DEBUGGING)
            {
                ResultLogger.logObject(result);
            }

            //  check for correct data structure
            Dictionary<string, object> root = socialManager.ParseOutRoot(result);
            if (root == null)
            {
                return;
            }

            //  iterate through the json result array and process any app request
            UtilScript.Log("SocialManager.ProcessRequests Facebook result: " + result);

            // The lists are rebuilt from the server result rather than merged with what was there
            // before.
            pendingRubyGifts.Clear();
            pendingRubyRequests.Clear();
            foreach (object o in (List<object>)root["data"])
            {
                Dictionary<string, object> dict = o as Dictionary<string, object>;
                if (dict == null)
                {
                    Debug.LogError("SocialManager.ProcessRequests  Failed getting item: " + o);
                    continue;
                }

                // A missing key, a too-short payload or a bad timestamp throws here. The item is
                // skipped and the loop goes on.
                try
                {
                    string data = dict["data"] + string.Empty;

                    UtilScript.Log("  sender of request = " + dict["sender_uid"]);
                    UtilScript.Log("  data of request = " + data);
                    string anon = dict["anon"] + string.Empty;
                    // The request time comes from the "anon" field as a number. ValidateRequest
                    // compares it with stored times in seconds.
                    double unixtime = System.Double.Parse(anon);

                    //  split fb data to send: gem action, sender fbid, sender name
                    string[] splitdata = data.Split(',');

                    UtilScript.Log("Data[0] = " + splitdata[0]);
                    UtilScript.Log("Data[1] = " + splitdata[1]);
                    UtilScript.Log("Data[2] = " + splitdata[2]);

                    RequestDetails newDeet = new RequestDetails();
                    newDeet.senderUid = dict["sender_uid"] + string.Empty;
                    newDeet.friendName = splitdata[2];
                    newDeet.requestId = dict["request_id"] + string.Empty;
                    newDeet.unixTime = unixtime;

                    // These are substring tests, so each marker is searched for anywhere in the
                    // data string. A received SENT_GEMS becomes RECEIVE_RUBY on this side.
                    if (data.Contains(SEND_RUBY))
                    {
                        UtilScript.Log("SocialManager.ProcessRequests - SENT_GEMS received!!");
                        newDeet.type = RequestType.RECEIVE_RUBY;
                        if (ValidateRequest(newDeet))
                            pendingRubyGifts.Add(newDeet);
                    }
                    else if (data.Contains(REPLY_RUBY))
                    {
                        UtilScript.Log("SocialManager.ProcessRequests - REPLY_GEMS received!!");
                        newDeet.type = RequestType.REPLY_RUBY;
                        if (ValidateRequest(newDeet))
                            pendingRubyGifts.Add(newDeet);
                    }
                    else if (data.Contains(REQUEST_RUBY))
                    {
                        UtilScript.Log("SocialManager.ProcessRequests - REQUEST_GEMS received!!");
                        newDeet.type = RequestType.REQUEST_RUBY;
                        if (ValidateRequest(newDeet))
                            pendingRubyRequests.Add(newDeet);
                    }
                    else
                    {
                        UtilScript.LogError("SocialManager.ProcessRequests - Request is not recognized");
                    }

                }
                catch (System.Exception)
                {
                    Dialog.Instance.Dismiss();
                }
            }

            //  if there are any requests, display them
            int reqCt = pendingRubyGifts.Count + pendingRubyRequests.Count;
            UtilScript.LogError("FOUND THIS MANY PENDING REQUESTS: " + reqCt);
            foreach (UILabel lbl in requestBadgeLabels)
            {
                // Badges show nothing when the count is zero, instead of "0".
                lbl.text = (reqCt == 0 ? string.Empty : reqCt.ToString());
            }
            OnCheckRequestFinished();
        }
    }

    public void FlagUserAsRequested(string uid)
    {
        // Stored as hours since the Unix epoch. GetRecentUserRequestIds compares against the same
        // unit.
        TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
        double hoursSinceEpoch = t.TotalHours;


        // 1.  write out current time to this UID ID so we can track requests from this UID, this will be used on a request from sender to send to a single user
        KeychainPrefs.SetString(uid + "Rqd", hoursSinceEpoch.ToString());

        // 2. store comma seperated UID's to make tracking possible later
        List<string> uidList = new List<string>();
        if (KeychainPrefs.HasKey("ReqFbList"))
        {
            uidList.AddRange(KeychainPrefs.GetString("ReqFbList").Split(','));
        }

        if (!uidList.Contains(uid))
            uidList.Add(uid);

        KeychainPrefs.SetString("ReqFbList", string.Join(",", uidList.ToArray()));
    }

    /// <summary>
    /// Returns a comma-joined list of the ids flagged less than 22 hours ago, or empty if there are
    /// none. For example, one flagged at hour 1000 is listed until hour 1022.
    /// </summary>
    public string GetRecentUserRequestIds()
    {
        // 2. retrieve a list of fb ids out of this comma seperated value.... user has this one, don't send them another!
        if (!KeychainPrefs.HasKey("ReqFbList"))
            return string.Empty;

        TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
        double hoursSinceEpoch = t.TotalHours;

        string[] uids =  KeychainPrefs.GetString("ReqFbList").Split(',');

        List<string> goodUids = new List<string>();
        foreach (string uid in uids)
        {
            if (string.IsNullOrEmpty(uid))
                continue;

            // 3.  Only ignore this user if the user was requested less than 22 hours ago, this is to prevent constant checking on a single player to request
            if (KeychainPrefs.HasKey(uid + "Rqd"))
            {
                double lastRequest = System.Double.Parse(KeychainPrefs.GetString(uid + "Rqd"));
                //  < 22 hours and the user id needs to be ignored
                if (hoursSinceEpoch - lastRequest < 22.0)
                {
                    goodUids.Add(uid);
                }
            }
        }

        if (goodUids.Count == 0)
            return string.Empty;

        string ids = string.Join(",", goodUids.ToArray());

        return ids;
    }

    public bool ValidateRequest(RequestDetails details)
    {
        // With validation off, every request is accepted and nothing is recorded in
        // fbIdToRequests.
        int validationOn = (int)GameParameters.enableGiftValidation;
        if (validationOn == 0)
            return true;

        if (fbIdToRequests.ContainsKey(details.senderUid))
        {
            //  only one request of each type per uid
            Dictionary<RequestType, RequestDetails> requestTypes = fbIdToRequests[details.senderUid];
            
            // A second request of the same type from the same sender in one fetch is deleted on
            // the server and rejected.
            if (requestTypes.ContainsKey(details.type))
            {
                //  delete duplicate request
                SocialManager.instance.DeleteRequest(details.requestId);

                UtilScript.Log("Already processed a request of this type for this user, delete this one");
                return false;
            }
            
        }
        else
        {
            //  haven't seen request from this uid, make a type container
            fbIdToRequests.Add(details.senderUid, new Dictionary<RequestType, RequestDetails>());
        }

        //  add the selected request to the collection of known and verified requests
        fbIdToRequests[details.senderUid].Add(details.type, details);

        //  only one request per update for any sender
        if (KeychainPrefs.HasKey(details.senderUid + ":" + details.type))
        {
            double lastTime = System.Double.Parse(KeychainPrefs.GetString(details.senderUid + ":" + details.type));
            // The cooldown is in seconds. For example, with hoursBetweenGifts = 24, a request must
            // come 86400 s after the last consumed one of the same sender and type.
            if (details.unixTime - lastTime < (float)GameParameters.hoursBetweenGifts * hourInSeconds)
            {
                UtilScript.Log("Process a request of this type for this user too recently (" + lastTime + "), now is: " + 
                               details.unixTime + ", diff = " + (details.unixTime - lastTime));
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Stores "uid:type" with the request time, which starts the ValidateRequest cooldown. It then
    /// removes the request from the pending lists and either deletes it on the server or drops the
    /// friend from the giftable list.
    /// </summary>
    public void ConsumeRequest(RequestDetails details)
    {
        //  flag uid as accessed and remove request and local adjustments
        KeychainPrefs.SetString(details.senderUid + ":" + details.type, details.unixTime.ToString());

        if ( details.type == FBGiftingManager.RequestType.REQUEST_RUBY)
        {
            pendingRubyRequests.Remove(details);
        }
        else if ( pendingRubyGifts.Contains(details))
        {
            pendingRubyGifts.Remove(details);
        }

        //  deleting the request inherently opens up the ability to send this uid a new request
        if (details.type != RequestType.SEND_RUBY && !string.IsNullOrEmpty(details.requestId) && details.requestId != "0")
        {
            SocialManager.instance.DeleteRequest(details.requestId);
        }
        else if (details.type == RequestType.SEND_RUBY)
        {
            //  because reward requests last so long, I use a keychain to keep these uid's saved off for ability
            //  to request another gift from all friends now that I've sent this one off.
            RemoveFriendFromGiftable(details.senderUid);
        }
    }

    public void ResetValidation()
    {
        fbIdToRequests.Clear();
    }

    /// <summary>
    /// The members are compared by name and used as dictionary keys. Their .ToString() text forms
    /// the persisted "uid:type" keys, so renaming a member resets stored cooldowns.
    /// </summary>
    public enum RequestType 
    {
        REQUEST_RUBY,
        REPLY_RUBY,
        SEND_RUBY,
        NONE,
        RECEIVE_RUBY
    }
}
