/*
 * Keeps the player's Facebook score and the friends' scores in step with Facebook and builds
 * sorted score lists and tombstone trackers from them. Each refresh sends two Graph requests:
 * "me/scores" for the player's stored score, and an FQL multi-query for friends, their scores and
 * the player's profile, which FBScoresParser reads. A refresh runs on Start, on resume from pause
 * and after connecting. ReportScore posts a new score only when it beats the known one, fetching
 * the stored score first if none is known. Nothing is sent while not connected or without network.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;


public class FBScoreManager : MonoBehaviour
{
	/// <summary>
	/// Three named FQL queries; the parser looks up their results by these names: scores, friends
	/// and user.
	/// </summary>
	const string FriendsScoresFQL = 
		"{\"scores\" : \"SELECT user_id,value FROM score WHERE user_id IN (SELECT uid2 FROM friend WHERE uid1 = me())\", " +
		"\"friends\" : \"SELECT uid, name, pic_square FROM user WHERE is_app_user AND uid IN (SELECT uid2 FROM friend WHERE uid1 = me())\"," +
		"\"user\" : \"SELECT uid, name, pic_square FROM user WHERE uid = me()\"}";
	
	SocialManager       socialManager;
    /// <summary>
    /// Null until the first successful fetch; after that, it holds the last score known to be on
    /// Facebook.
    /// </summary>
    long?               currentScore;
	List<FBScore> friendsScores;
	FBPlayer currentPlayer;
	
	void Awake()
	{
		socialManager = this.GetComponent<SocialManager>();
	}
	
	void Start()
    {
        RefreshScore();
	}
	
	void OnApplicationPause(bool paused)
	{
        if (! paused)
		{
			RefreshScore();
		}
	}
	
	bool FacebookAvailable()
	{
		return socialManager.IsConnectedToFB() && Application.internetReachability != NetworkReachability.NotReachable;
	}
	
	public void ConnectedToFacebook()
	{
		RefreshScore();
	}
	
    /// <summary>
    /// Returns true only when a post was started. With no known score, it returns false and defers:
    /// RefreshScore(score) fetches the stored score and calls back here. For example, reporting 500
    /// with nothing known fetches 300; since 500 &gt; 300, ReportScore(500) runs again and posts.
    /// </summary>
    public bool ReportScore(long score)
    {
        if (! FacebookAvailable())
        {
            return false;
        }

        if (! currentScore.HasValue)
        {
            RefreshScore(score);
        }
        else if (score > currentScore.Value)
        {
            DoReportScore(score);
			return true;
        }

        return false;
	}
	
    void RefreshScore(long? scoreToReport = null)
    {
        if (! FacebookAvailable())
        {
            return;
        }

        Facebook.instance.graphRequest("me/scores", (string error, object response) => 
        {
            long value;
		    if (error == null && ParseScore(response, out value))
		    {
			    currentScore = value;

                // The deferred report is retried only when it beats the fetched value, so an equal
                // or lower score is dropped.
                if (scoreToReport.HasValue)
                {
                    long storedScore = currentScore.GetValueOrDefault(0);
                    if (scoreToReport.Value > storedScore)
                    {
                        ReportScore(scoreToReport.Value);
                    }
                }
            }
            else
            {
                UtilScript.Log("[FB] error getting score: " + (error != null ? error : "Failed to parse score"));
            }
        });

	    Dictionary<string, object> queryParams = new Dictionary<string, object>
		{
			{"q", FriendsScoresFQL}
		};

		// Friends data is refreshed in the same call, separately from the score fetch; on an error
		// or a parse failure, the previous lists are kept.
		Facebook.instance.graphRequest("fql", HTTPVerb.GET, queryParams, (string error, object response) =>
		{
			if (error == null)
			{
				FBScoresParser parser = new FBScoresParser();
				if (parser.ParseFQLResponse(response))
				{
					friendsScores = parser.scoreList;
					currentPlayer = parser.currentPlayer;
				}
			}
			else
			{
				UtilScript.Log("[FB] Scores error: " + error);
			}
		});
	}

    /// <summary>
    /// Returns false only when the shape is wrong. An empty data array, a missing "score" key or an
    /// unconvertible value all count as success with value 0, so a player with no stored score gets
    /// currentScore 0.
    /// </summary>
    bool ParseScore(object response, out long value)
    {
        // data = [ {"score": ...} ]
        // check if we have an array with at least one item
        value = 0;
        if (response == null || ! (response is Hashtable))
        {
            return false;
        }
        Hashtable dataHashtable = (Hashtable)response;
        if (! dataHashtable.ContainsKey("data") || ! (dataHashtable["data"] is ArrayList))
        {
            return false;
        }
        if (((ArrayList)dataHashtable["data"]).Count == 0)
        {
            return true;
        }

        Hashtable scoreHashtable = (Hashtable)((ArrayList)dataHashtable["data"])[0];
        if (! scoreHashtable.ContainsKey ("score"))
        {
            return true;
        }

        object scoreObject = NumberConverter.Convert(scoreHashtable["score"], typeof(long));
        if (scoreObject == null)
        {
            return true;
        }

        value = (long)scoreObject;
        return true;
    }


    void DoReportScore(long score)
    {
        Dictionary<string, object> queryParams = new Dictionary<string, object>
        {
            {"score", score.ToString() }
        };

        Facebook.instance.graphRequest("me/scores", HTTPVerb.POST, queryParams, delegate(string error, object response)
        {
            // currentScore changes only when Facebook answers true, so a failed post leaves the
            // next report comparing against the old score.
            if (error == null && response is bool && (bool)response)
            {
                currentScore = score;
            }
            else if (error != null)
            {
                UtilScript.Log("[FB] Score report failed: " + error);
            }
        });
    }

    public List<FBScore> BuildPresentableScoreList()
    {
        if (currentScore == null)
        {
            return null;
        }

        return BuildPresentableScoreList(currentScore.Value);
    }

    /// <summary>
    /// Adds the player with newScore to a copy of the friends' list and sorts it highest first;
    /// friends with no score sort as 0. Returns null until connected and until a friends fetch has
    /// succeeded.
    /// </summary>
    public List<FBScore> BuildPresentableScoreList(long newScore)
    {
        if (! socialManager.IsConnectedToFB() || friendsScores == null || currentPlayer == null)
        {
            return null;
        }

        // copy list
        List<FBScore> allScores = new List<FBScore>(friendsScores);

        FBScore userScore = new FBScore();
        userScore.player = currentPlayer;
        userScore.score = newScore;
        allScores.Add(userScore);

        allScores.Sort((FBScore x, FBScore y) =>
        {
            return y.score.GetValueOrDefault(0).CompareTo(x.score.GetValueOrDefault(0));
        });

        return allScores;
    }

    public FBTombstoneTracker BuildTombstoneTracker()
    {
        if (! socialManager.IsConnectedToFB() || friendsScores == null || currentPlayer == null)
        {
            return null;
        }
        
        // friendsScores is the parser's list, sorted lowest score first.
        return new FBTombstoneTracker(friendsScores);
    }
}
