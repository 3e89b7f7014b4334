/*
 * Holds Facebook player and score records and builds them from the FQL multi-query response.
 * FBScoresParser indexes friends by Facebook id, attaches scores to those friends, sorts them into
 * scoreList and picks out the current player. FBTombstoneTracker walks a copy of such a list to
 * report, as the score rises during play, which friend's score has just been passed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


// Stores FB Player
public class FBPlayer
{
    public string name;
    public string facebookId;
    public string profilePicUrl;

    public override string ToString()
    {
        return "[FBPlayer " + name + " (" + facebookId + ") - " + profilePicUrl + " ]";
    }
}


// Stores FB Score
public class FBScore
{
    public FBPlayer player;
    /// <summary>
    /// Null when the friend has no score; sorts treat that as 0.
    /// </summary>
    public long? score;

    public FBScore()
    {
        // Starts with an empty player so a new score has a player object before one is assigned.
        player = new FBPlayer();
    }

    public override string ToString()
    {
        if (score != null)
        {
            return "[FBScore Player: " + player + " Score: " + score.Value + " points]";
        }
        else
        {
            return "[FBScore Player: " + player + " ]";
        }
    }
}


// Parses FB Scores
public class FBScoresParser
{
    /// <summary>
    /// Keyed by the friend's uid as decimal text; Reset rebuilds it on each parse.
    /// </summary>
    Dictionary<string, FBScore> parsedValues;
    public List<FBScore>      scoreList;
    public FBPlayer             currentPlayer;

    public FBScoresParser()
    {
    }

    /// <summary>
    /// Returns false on a malformed response or when any of the three named result sets is missing.
    /// Friends are parsed before scores because a score is kept only for a friend already indexed;
    /// a score row for anyone else is dropped.
    /// </summary>
    public bool ParseFQLResponse(object response)
    {
        Reset();

        if (response == null || ! (response is Hashtable))
        {
            return false;
        }
        Hashtable userData = (Hashtable)response;

        // response = {'data' : [ fql_queries ]}
        if (! userData.ContainsKey("data") || ! (userData["data"] is ArrayList))
        {
            return false;
        }

        //object for each fql query
        Dictionary<string, ArrayList> queryArrays = ParseResultSets((ArrayList)userData["data"]);

        if (! queryArrays.ContainsKey("scores") || ! queryArrays.ContainsKey("friends") || ! queryArrays.ContainsKey("user"))
        {
            return false;
        }
        
        ParseFriends(queryArrays["friends"]);

        //scores object
        ParseScores(queryArrays["scores"]);

        BuildScoreList();

        ParseCurrentPlayer(queryArrays["user"]);

        // scoreList is always built by this point, so the result comes down to whether a valid
        // current player was found.
        return scoreList != null && currentPlayer != null;
    }

    void Reset()
    {
        parsedValues = new Dictionary<string, FBScore>();
        scoreList = null;
        currentPlayer = null;
    }

    /// <summary>
    /// Maps each result set's "name" to its "fql_result_set". Entries lacking either are skipped,
    /// and a repeated name keeps the last one.
    /// </summary>
    Dictionary<string, ArrayList> ParseResultSets(ArrayList dataArray)
    {
        Dictionary<string, ArrayList> queryArrays = new Dictionary<string, ArrayList>();
        foreach (object obj in dataArray)
        {
            Hashtable hashtable = obj as Hashtable;
            if (hashtable == null)
            {
                continue;
            }
        
            string key = null;
            ArrayList arr = null;

            if (hashtable.ContainsKey("name") && hashtable["name"] is string)
            {
                key = (string)hashtable["name"];
            }
        
            if (hashtable.ContainsKey("fql_result_set" ) && hashtable["fql_result_set"] is ArrayList)
            {
                arr = (ArrayList)hashtable["fql_result_set"];
            }
        
            if (key == null || arr == null)
            {
                continue;
            }
        
            queryArrays[key] = arr;
        }

        return queryArrays;
    }

    void ParseFriends(ArrayList friendsArray)
    {
        foreach (object obj in friendsArray)
        {
            Hashtable hashtable = obj as Hashtable;
            if (hashtable == null)
            {
                continue;
            }

            FBPlayer player = ParseUser(hashtable);
            if (player == null)
            {
                continue;
            }

            FBScore score = new FBScore();
            score.player = player;
            // A duplicate uid replaces the earlier entry.
            parsedValues[player.facebookId] = score;
        }
    }

    void ParseCurrentPlayer(ArrayList userArray)
    {
        foreach (object obj in userArray)
        {
            Hashtable hashtable = obj as Hashtable;
            if (hashtable == null)
            {
                continue;
            }

            FBPlayer player = ParseUser(hashtable);
            if (player == null)
            {
                continue;
            }

            currentPlayer = player;
            // Only the first valid user row is taken.
            return;
        }
    }

    /// <summary>
    /// Returns null unless uid is numeric and name is a string; the picture URL is optional. The
    /// uid becomes facebookId as decimal text, for example 1234 gives "1234", the form that
    /// ParseScores looks up.
    /// </summary>
    FBPlayer ParseUser(Hashtable userHashtable)
    {
        long? uid = null;
        string name = null;
        string imageUrl = null;

        if (userHashtable.ContainsKey ("uid"))
        {
            object value = userHashtable["uid"];
            if (NumberConverter.IsNumeric(value.GetType()))
            {
                object convertedValue = NumberConverter.Convert(value, typeof(long));
                if (convertedValue != null)
                {
                    uid = (long)convertedValue;
                }
            }
        }

        if (userHashtable.ContainsKey ("name") && userHashtable["name"] is string)
        {
            name = (string)userHashtable["name"];
        }

        if (userHashtable.ContainsKey ("pic_square") && userHashtable["pic_square"] is string)
        {
            imageUrl = (string)userHashtable["pic_square"];
        }

        if (! uid.HasValue || name == null)
        {
            return null;
        }

        string facebookId = uid.Value.ToString();
        return new FBPlayer
        {
            facebookId = facebookId,
            name = name,
            profilePicUrl = imageUrl
        };
    }

    void ParseScores(ArrayList scoresArray)
    {
        foreach (object obj in scoresArray)
        {
            Hashtable hashtable = obj as Hashtable;
            if (hashtable == null)
            {
                continue;
            }
        
            string id = null;
            long? scoreValue = null;
        
            // user_id must already be a string to match the parsedValues keys.
            if (hashtable.ContainsKey ("user_id") && hashtable["user_id"] is string)
            {
                id = (string)hashtable["user_id"];
            }
        
            if (hashtable.ContainsKey ("value"))
            {
                object value = hashtable["value"];
                if (NumberConverter.IsNumeric(value.GetType()))
                {
                    object converted = NumberConverter.Convert(value, typeof(long));
                    if (converted != null)
                    {
                        scoreValue = (long)converted;
                    }
                }
            }
        
            if (! scoreValue.HasValue || id == null)
            {
                continue;
            }
            
            FBScore score;
            if (parsedValues.TryGetValue(id, out score))
            {
                score.score = scoreValue;
            }
        }
    }

    List<FBScore> BuildScoreList()
    {
        // Sorted lowest score first, with unscored friends counted as 0.
        scoreList = new List<FBScore>(parsedValues.Values);

        scoreList.Sort((FBScore x, FBScore y) =>
        {
            return x.score.GetValueOrDefault(0).CompareTo(y.score.GetValueOrDefault(0));
        });
        return scoreList;
    }
}

public class FBTombstoneTracker
{
    List<FBScore> scoreList;
    /// <summary>
    /// Holds the score from the last check; a friend is reported only when passed since then.
    /// </summary>
    long previousScore;

    public FBTombstoneTracker(List<FBScore> scoreList)
    {
        this.scoreList = new List<FBScore>(scoreList);
        previousScore = 0;
    }

    /// <summary>
    /// Finds the first friend, in list order, whose score lies in (previousScore, score]. With
    /// friends at 100, 250 and 400, a check at 120 reports the friend at 100, a later check at 300
    /// reports the friend at 250, and another check at 300 reports nothing. At most one name is
    /// reported per call, even if several friends were passed.
    /// </summary>
    public bool CheckTombstone(long score, out string name)
    {
        FBScore match = null;
        for (int i = 0; i < scoreList.Count; ++i)
        {
            FBScore current = scoreList[i];
            if (! current.score.HasValue)
            {
                continue;
            }

            long currentScore = current.score.Value;
            if (previousScore < currentScore && currentScore <= score)
            {
                match = current;
                break;
            }

            // Entries below score are skipped rather than ending the loop, so the list order is
            // not relied on.
            if (score > currentScore)
            {
                continue;
            }
        }

        // Updated whether or not a match was found, so a friend passed but not reported in this
        // call is skipped later too. A lower score moves previousScore back down, so friends can
        // be reported again.
        previousScore = score;

        if (match != null)
        {
            name = match.player.name;
            return true;
        }

        name = null;
        return false;
    }
}
