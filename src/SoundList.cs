/*
 * Holds sound resource paths and plays them through SoundManager, adding timed repeats and rate
 * limits. One instance is kept in a static field, and its two lists track objects whose repeats
 * are running and objects that asked for a repeat to stop. PlaySoundDelayedRepeated starts a
 * RepeatSound coroutine for an object id only when that id has no repeat running. A PlaySound or
 * PlaySoundDelayed call made with the same nonzero id asks that repeat to stop. PlayEveryX uses
 * static counters keyed by string to play a sound only after a random number of skipped calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundList : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake. The static play methods dereference it, so a SoundList must exist
    /// before they are called; only PlaySoundDelayedRepeated checks for null.
    /// </summary>
    public static SoundList instance;
    /// <summary>
    /// Ids whose repeat should stop, added by the play methods when they are given a nonzero objId.
    /// </summary>
    private List<int> cancelRepeatOnObjects = new List<int>();
    /// <summary>
    /// Ids with a repeat in progress; a second request for the same id is ignored.
    /// </summary>
    private List<int> objectsPlayingRepeatingSound = new List<int>();

    /// <summary>
    /// Each path is handed to SoundManager as a resource name, and the array fields are passed
    /// whole to the overloads that take an array.
    /// </summary>
    public static string[] checkmark = {"Sounds/GUI/checkmark"};
    public static string[] headshot = {"Sounds/Game/headshot_1"};

    public static string[] voMissionFail = {"Sounds/VO/VoiceA_kitAss_FAILED_1", "Sounds/VO/VoiceA_KitAss_NotWorthy_1", "Sounds/VO/VoiceA_kitAss_WhatHaveIDone_1"};
    public static string[] voMissionSuccess = {"Sounds/VO/VoiceA_kitAss_TargetElliminated_1", "Sounds/VO/VoiceA_KitAss_ItIsDone_1", "Sounds/VO/VoiceA_kitAss_atPeace_1", "Sounds/VO/VoiceA_kitAss_Vengence_1"};
    public static string[] voMissionRetry = { "Sounds/VO/VoiceA_kitAss_KillYouDouble_1", "Sounds/VO/VoiceA_KitAss_Revenge_1", "Sounds/VO/VoiceA_kitAss_ayaiyai_1"};
    public static string[] voMissionContinue = { "Sounds/VO/VoiceA_kitAss_EasyPesos_1", "Sounds/VO/VoiceA_kitAss_EasyDineros_1", "Sounds/VO/VoiceA_kitAss_EasyMoney_1"};
    public static string[] voAssassinateButton = { "Sounds/VO/VoiceA_kitAss_Assassinate_1", "Sounds/VO/VoiceA_KitAss_4MyFather_1", "Sounds/VO/VoiceA_KitAss_ForYouMomma_3", "Sounds/VO/VoiceA_kitAss_EasyPesos_1"};
    public static string[] voBuySlowMow = { "Sounds/VO/VoiceA_kitAss_Exiletchoice"};

    public static string[] voBirdKill = { "Sounds/VO/VoiceA_kitAss_NotThisTimeBird_1"};
    public static string[] voBirdStart = { "Sounds/VO/VoiceA_KitAss_WatchTheBirdie_1" };

    public static string[] voMissShot = { "Sounds/VO/VoiceA_kitAss_CatDamnit_1", "Sounds/VO/VoiceA_Miss_1", "Sounds/VO/VoiceA_Miss_3", "Sounds/VO/VoiceA_Miss_5"};
    public static string[] voKillInnocent = { "Sounds/VO/VoiceA_kitAss_MiFamilia_1", "Sounds/VO/VoiceA_kitAss_ayaiyai_1", "Sounds/VO/VoiceA_kitAss_MiAmigo_2", "Sounds/VO/VoiceA_kitAss_Luciento_1"};
    public static string[] voKillDog = { "Sounds/VO/VoiceA_kitAss_Bueno_1" };
    public static string voCaption1 = "Sounds/VO/VoiceA_kitAss_RuffDay_1";
    public static string voCaption2 = "Sounds/VO/VoiceA_kitAss_PlayDead_1";
    public static string voCaption3 = "Sounds/VO/VoiceA_kitAss_Catastrophic_1";
    public static string voCaption4 = "Sounds/VO/VoiceA_kitAss_Boneapatite_1";
    public static string voCaption5 = "Sounds/VO/VoiceA_kitAss_CatGotYourTong_1";
    public static string voCaption6 = "Sounds/VO/VoiceA_kitAss_PawsomeShot_1";
    public static string voCaption7 = "Sounds/VO/VoiceA_kitAss_EasyMoney_1";

    public static string[] voDogDeath = { "Sounds/VO/VoiceC Short Dog Death 1", "Sounds/VO/VoiceC Short Dog Death 2"};
    public static string[] voDogBossDeath = { "Sounds/VO/VoiceC - Spanish Dog Boss - Death 3"};
    public static string[] voDogLaugh = { "Sounds/VO/VoiceC - Spanish Dog Boss - LAugha", "Sounds/VO/VoiceC - Spanish Dog Boss - LAughb"};
    public static string[] voDogChat = { "Sounds/VO/VoiceC Casual Dog Chata", "Sounds/VO/VoiceC Casual Dog Chatb", "Sounds/VO/VoiceC Casual Dog Chatc", "Sounds/VO/VoiceC Casual Dog Chatd"};
    public static string[] voDogCower = { "Sounds/VO/VoiceC Dog Whimper 3"};
    public static string[] voDogStartle = { "Sounds/VO/VoiceC Startled Dog 1", "Sounds/VO/VoiceC Startled Dog 3", "Sounds/VO/VoiceC Dog Whimper 3" };

    public static string[] voCatDeath = { "Sounds/VO/VoiceB_Cat_DeathMeow_1", "Sounds/VO/VoiceA_Cat_DeathMeow2" };
    public static string[] voCatCry = { "Sounds/VO/VoiceC -Cat Cry 2a", "Sounds/VO/VoiceC -Cat Cry 2b", "Sounds/VO/VoiceC -Cat Cry 2c", "Sounds/VO/VoiceC -Cat Cry 2d" };

    /// <summary>
    /// Per key, the number of PlayEveryX calls skipped since its last play.
    /// </summary>
    private static Dictionary<string, int> trackFrequencies = new Dictionary<string, int>();
    /// <summary>
    /// Per key, the number of skips required before the next play, drawn anew after each play.
    /// </summary>
    private static Dictionary<string, int> requiredFrequencies = new Dictionary<string, int>();

    private void Awake()
    {
        // Keeps the first SoundList; any later one destroys its own game object.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    public void KillAllSounds()
    {
        // Ends pending RepeatSound coroutines, which run on this component, and then stops the
        // coroutines on SoundManager.
        StopAllCoroutines();
        SoundManager.instance.StopAllCoroutines();

    }

    public static float PlaySound( string soundName, float vol = 1, bool randomness = false, int objId=0 )
    {
        // A nonzero objId is recorded as a request to stop that object's repeat before this sound
        // plays.
        if( objId != 0 ) instance.cancelRepeatOnObjects.Add( objId );
        return SoundManager.instance.PlaySoundFromResources( soundName, false, 2, addRandomness:randomness );
    }

    public static float PlaySound( string[] soundNames, float vol = 1, bool randomness = false, int objId=0 )
    {
        if( objId != 0 ) instance.cancelRepeatOnObjects.Add( objId );
        return SoundManager.instance.PlaySoundFromResources( soundNames, false, vol, addRandomness:randomness );
    }

    public static void PlaySoundDelayed( string[] soundNames, float wait, float vol = 1, bool randomness = false, int objId=0 )
    {
        if( objId != 0 ) instance.cancelRepeatOnObjects.Add( objId );
        SoundManager.instance.PlaySoundFromResourcesDelayed( soundNames, null, wait, false, vol, randomness );
    }

    /// <summary>
    /// Returns without starting when there is no instance or the id already has a repeat running;
    /// otherwise it marks the id as busy and runs RepeatSound on the instance.
    /// </summary>
    public static void PlaySoundDelayedRepeated( int objId, string[] soundNames, float wait, int count, float space, float variance, float vol=1, bool randomness = false )
    {
        if (instance == null || instance.objectsPlayingRepeatingSound == null || instance.objectsPlayingRepeatingSound.Contains( objId ) ) return;
        instance.objectsPlayingRepeatingSound.Add( objId );
        instance.StartCoroutine(instance.RepeatSound( objId, soundNames, wait, count, space, variance, vol, randomness ));
    }

    /// <summary>
    /// Plays first after wait seconds and then every space seconds, each delay shifted by a uniform
    /// amount in [-variance, variance]. With wait 1, space 2, variance 0.5 and count 3, the first
    /// play comes between 0.5 and 1.5 seconds and each later gap lasts 1.5 to 2.5 seconds. A count
    /// of 0 or 1 still plays once.
    /// </summary>
    public IEnumerator RepeatSound(int objId, string[] soundNames, float wait, int count, float space, float variance, float vol, bool randomness)
    {
        yield return new WaitForSeconds(wait + (Random.value*variance*2-variance));
        // Plays without objId, so the repeat's own calls never ask it to stop.
        PlaySound(soundNames, vol, randomness);
        int i = 1;
        while(i < count) {
            yield return new WaitForSeconds(space + (Random.value*variance*2-variance));
            // Checked only between plays. A stop request left from an earlier play with this id
            // also counts, since the list is not cleared when a repeat starts.
            if( instance.cancelRepeatOnObjects.Contains( objId ) ) {
                instance.cancelRepeatOnObjects.Remove( objId );
                yield break;
            }
            PlaySound(soundNames, vol, randomness);
            i++;
        }
        // A normal finish removes both marks, so the id can start another repeat.
        instance.cancelRepeatOnObjects.Remove( objId );
        instance.objectsPlayingRepeatingSound.Remove( objId );
    }

    /// <summary>
    /// Plays on the first call for a key and then after a random number of skipped calls. With
    /// minFreq 2 and maxFreq 4, the first call plays and draws, say, 3; the next three calls count
    /// up and return false, and the call after them plays and draws again.
    /// </summary>
    public static bool PlayEveryX( string[] soundName, string key, int minFreq, int maxFreq )
    {
        if( !requiredFrequencies.ContainsKey( key ) )
        {
            PlaySound( soundName );
            requiredFrequencies.Add( key, RandomUtil.Rnd( minFreq, maxFreq ) );
            trackFrequencies.Add( key, 0 );
            return true;
        }
        if (requiredFrequencies[key] <= trackFrequencies[key])
        {
            PlaySound( soundName );
            // RandomUtil.Rnd(int, int) draws this value, which in practice stays below maxFreq.
            requiredFrequencies[key] = RandomUtil.Rnd( minFreq, maxFreq );
            trackFrequencies[key] = 0;
            return true;
        }

        trackFrequencies[key]++;
        return false;
    }

}
